// Stand-in for the native drawing engine (GeoSigmaDraw.dll / EltaVikDraw.dll): a plain document of
// layers and elements kept in memory and in one text form. It lets ObteRix run; it is no real engine.
#pragma once
#include <cstdint>
#include <cstdlib>
#include <map>
#include <string>
#include <vector>

#define EXPORT extern "C" __attribute__((visibility("default")))

namespace standin {

enum { POINT = 1, CURVE = 2, MESH = 9, WELL_GROUP = 50 };

struct Pt
{
    double x = 0, y = 0, z = 0;
};

struct Color
{
    bool set = false;
    int r = 0, g = 0, b = 0;
};

struct Element
{
    int64_t pos = 0;
    int type = 0;
    std::string layer, name;
    std::vector<Pt> pts;
    bool hasZ = false;
    Color color;
    // mesh: xCount x yCount nodes, z index = xIndex * yCount + yIndex
    double xMin = 0, yMin = 0, stepX = 0, stepY = 0, zMin = 0, zMax = 0;
    int xCount = 0, yCount = 0;
    std::vector<double> z;
    // well group
    std::string data;
};

struct Layer
{
    std::string name;
    std::vector<std::string> curveStyles;
    std::string pointStyle;
};

struct Symbol
{
    std::string name;
    std::vector<Element> elements;
};

struct Content
{
    std::vector<Layer> layers;
    std::vector<Element> elements;
    std::vector<Symbol> symbols;
};

struct Doc : Content
{
    int64_t nextPos = 1;
    bool meshPackage = false, ruler = false;
    std::vector<int64_t> found;
    std::vector<double> meshX, meshY;
    std::map<int64_t, Color> embellish;
};

// text form
Content Parse(const std::string& text);
std::string WriteBlock(const Element& e);
std::string WriteBlocks(const std::vector<const Element*>& elements);
std::string Write(const Content& c);
std::string Num(double v);
std::vector<std::string> Split(const std::string& s, char sep);
std::string Join(const std::vector<std::string>& lines, size_t from);
std::vector<double> Numbers(const std::string& s, char sep = ',');

// files
std::string Resolve(const std::string& path);
bool ReadFile(const std::string& path, std::string& text);
bool WriteFile(const std::string& path, const std::string& text);
bool Load(const std::string& path, Content& c);

// the document
Doc& D(void* p);
Layer* FindLayer(Content& c, const std::string& name);
Layer& EnsureLayer(Content& c, const std::string& name);
bool InLayer(const std::string& layer, const std::string& parent, bool withChild);
Element* At(Doc& d, int64_t pos);
int Append(Doc& d, std::vector<Element> elements, size_t index);
void AddLayersOf(Doc& d, const Content& c);

// geometry
bool Inside(const std::vector<Pt>& polygon, double x, double y);
bool AllInside(const std::vector<Pt>& block, const Element& e);
double Length(const std::vector<Pt>& pts);
double SignedArea(const std::vector<Pt>& pts);
double Area(const std::vector<Pt>& pts);
Element Point(const std::string& layer, const std::string& name, double x, double y, double z);
Element Frame(const std::string& layer, const std::string& name, double x0, double y0, double x1, double y1);
bool MapBounds(Doc& d, double& minX, double& minY, double& maxX, double& maxY);
const Element* FirstCurve(const Content& c);
void Bounds(const Element& e, double& minX, double& minY, double& maxX, double& maxY);

// text handed back
std::string U8(const char16_t* s);
char16_t* Bstr(const std::string& utf8);
char* Bytes(const std::string& s, int* len);
void Hand(const std::string& s, int64_t* buffer, int* len);

} // namespace standin
