// Stand-in for the native drawing engine: the document, its text form, files, layers and elements.
// It computes every result from the document it holds; it is no real engine.
#include "standin.h"

#include <algorithm>
#include <charconv>
#include <functional>
#include <cmath>
#include <cstring>
#include <fstream>
#include <sstream>

namespace standin {

static std::string startupDirectory;

static bool StartsWith(const std::string& s, const char* prefix)
{
    return s.compare(0, std::strlen(prefix), prefix) == 0;
}

std::vector<std::string> Split(const std::string& s, char sep)
{
    std::vector<std::string> parts;
    std::string part;
    std::istringstream in(s);
    while (std::getline(in, part, sep)) {
        if (!part.empty() && part.back() == '\r') {
            part.pop_back();
        }
        parts.push_back(part);
    }
    return parts;
}

std::vector<double> Numbers(const std::string& s, char sep)
{
    std::vector<double> values;
    for (std::string t : Split(s, sep)) {
        t.erase(0, t.find_first_not_of(" \t"));
        t.erase(t.find_last_not_of(" \t") + 1);
        double v = 0;
        auto r = std::from_chars(t.data(), t.data() + t.size(), v);
        if (r.ec != std::errc() || r.ptr != t.data() + t.size()) {
            return values;
        }
        values.push_back(v);
    }
    return values;
}

std::string Num(double v)
{
    char buf[64];
    auto r = std::to_chars(buf, buf + sizeof buf, v);
    return std::string(buf, r.ptr);
}

std::string Join(const std::vector<std::string>& lines, size_t from)
{
    std::string s;
    for (size_t i = from; i < lines.size(); i++) {
        s += (i > from ? "\n" : "") + lines[i];
    }
    return s;
}

Layer& EnsureLayer(Content& c, const std::string& name)
{
    static Layer none;
    if (name.empty()) {
        return none = Layer();
    }
    if (Layer* l = FindLayer(c, name)) {
        return *l;
    }
    c.layers.push_back(Layer{name});
    return c.layers.back();
}

Content Parse(const std::string& text)
{
    Content c;
    std::vector<std::string> lines = Split(text, '\n');
    std::string layer;
    Symbol* symbol = nullptr;
    size_t i = 0;
    while (i < lines.size()) {
        const std::string line = lines[i++];
        if (StartsWith(line, "Layer M ")) {
            layer = line.substr(8);
            if (!symbol) {
                EnsureLayer(c, layer);
            }
            continue;
        }
        if (line == "EndSymbol") {
            symbol = nullptr;
            continue;
        }
        size_t dot = line.find('.');
        if (line.empty() || dot == std::string::npos) {
            continue;
        }
        std::string kind = line.substr(0, dot), name = line.substr(dot + 1);
        if (kind == "Symbol") {
            c.symbols.push_back(Symbol{name});
            symbol = &c.symbols.back();
            continue;
        }
        std::vector<std::string> body;
        while (i < lines.size() && !lines[i].empty()) {
            body.push_back(lines[i++]);
        }
        if (kind == "CurveStyle") {
            EnsureLayer(c, name).curveStyles = body;
            continue;
        }
        if (kind == "PointStyle") {
            EnsureLayer(c, name).pointStyle = Join(body, 0);
            continue;
        }
        Element e;
        e.layer = layer;
        e.name = name;
        size_t k = 0;
        if (k < body.size() && StartsWith(body[k], "Color ")) {
            auto v = Numbers(body[k++].substr(6));
            if (v.size() == 3) {
                e.color = Color{true, (int)v[0], (int)v[1], (int)v[2]};
            }
        }
        if (kind == "Pline" || kind == "Point") {
            e.type = kind == "Pline" ? CURVE : POINT;
            e.hasZ = e.type == POINT;
            for (; k < body.size(); k++) {
                auto v = Numbers(body[k]);
                if (v.size() >= 2) {
                    e.pts.push_back(Pt{v[0], v[1], v.size() > 2 ? v[2] : 0});
                    e.hasZ = e.hasZ || v.size() > 2;
                }
            }
        }
        else if (kind == "Mesh" && k < body.size()) {
            auto h = Numbers(body[k++]);
            if (h.size() < 8) {
                continue;
            }
            e.type = MESH;
            e.xMin = h[0], e.yMin = h[1], e.xCount = (int)h[2], e.yCount = (int)h[3];
            e.stepX = h[4], e.stepY = h[5], e.zMin = h[6], e.zMax = h[7];
            for (; k < body.size(); k++) {
                for (double v : Numbers(body[k])) {
                    e.z.push_back(v);
                }
            }
            e.z.resize((size_t)e.xCount * e.yCount, NAN);
        }
        else if (kind == "WellGroup") {
            e.type = WELL_GROUP;
            e.data = Join(body, k);
        }
        else {
            continue;
        }
        (symbol ? symbol->elements : c.elements).push_back(e);
    }
    return c;
}

std::string WriteBlock(const Element& e)
{
    static const std::map<int, std::string> kinds = {{POINT, "Point."}, {CURVE, "Pline."}, {MESH, "Mesh."}, {WELL_GROUP, "WellGroup."}};
    std::string s = kinds.at(e.type) + e.name + "\n";
    if (e.color.set) {
        s += "Color " + std::to_string(e.color.r) + "," + std::to_string(e.color.g) + "," + std::to_string(e.color.b) + "\n";
    }
    if (e.type == MESH) {
        s += Num(e.xMin) + "," + Num(e.yMin) + "," + std::to_string(e.xCount) + "," + std::to_string(e.yCount) + "," + Num(e.stepX) + "," + Num(e.stepY) + "," + Num(e.zMin) + "," + Num(e.zMax) + "\n";
        for (int i = 0; i < e.xCount; i++) {
            for (int j = 0; j < e.yCount; j++) {
                s += (j ? "," : "") + Num(e.z[(size_t)i * e.yCount + j]);
            }
            s += "\n";
        }
    }
    else if (e.type == WELL_GROUP) {
        s += e.data + (e.data.empty() ? "" : "\n");
    }
    else {
        for (const Pt& p : e.pts) {
            s += Num(p.x) + "," + Num(p.y) + (e.hasZ ? "," + Num(p.z) : "") + "\n";
        }
    }
    return s + "\n";
}

std::string WriteBlocks(const std::vector<const Element*>& elements)
{
    std::string s;
    for (const Element* e : elements) {
        s += WriteBlock(*e);
    }
    return s;
}

std::string Write(const Content& c)
{
    std::string s;
    for (const Layer& l : c.layers) {
        s += "Layer M " + l.name + "\n";
    }
    s += "\n";
    for (const Layer& l : c.layers) {
        if (!l.curveStyles.empty()) {
            s += "CurveStyle." + l.name + "\n" + Join(l.curveStyles, 0) + "\n\n";
        }
        if (!l.pointStyle.empty()) {
            s += "PointStyle." + l.name + "\n" + l.pointStyle + "\n\n";
        }
    }
    for (const Symbol& sym : c.symbols) {
        s += "Symbol." + sym.name + "\n";
        for (const Element& e : sym.elements) {
            s += WriteBlock(e);
        }
        s += "EndSymbol\n";
    }
    for (size_t i = 0; i < c.elements.size(); i++) {
        if (i == 0 || c.elements[i].layer != c.elements[i - 1].layer) {
            s += "Layer M " + c.elements[i].layer + "\n";
        }
        s += WriteBlock(c.elements[i]);
    }
    return s;
}

std::string Resolve(const std::string& path)
{
    if (path.empty() || path[0] == '/' || startupDirectory.empty()) {
        return path;
    }
    return startupDirectory + "/" + path;
}

bool ReadFile(const std::string& path, std::string& text)
{
    std::ifstream in(Resolve(path), std::ios::binary);
    if (!in) {
        return false;
    }
    std::ostringstream s;
    s << in.rdbuf();
    text = s.str();
    return true;
}

bool WriteFile(const std::string& path, const std::string& text)
{
    std::ofstream out(Resolve(path), std::ios::binary);
    out << text;
    return (bool)out;
}

bool Load(const std::string& path, Content& c)
{
    std::string text;
    if (!ReadFile(path, text)) {
        return false;
    }
    c = Parse(text);
    return true;
}

Doc& D(void* p)
{
    return *static_cast<Doc*>(p);
}

Layer* FindLayer(Content& c, const std::string& name)
{
    for (auto& l : c.layers) {
        if (l.name == name) {
            return &l;
        }
    }
    return nullptr;
}

bool InLayer(const std::string& layer, const std::string& parent, bool withChild)
{
    return layer == parent || (withChild && StartsWith(layer, (parent + "\\").c_str()));
}

Element* At(Doc& d, int64_t pos)
{
    for (auto& e : d.elements) {
        if (e.pos == pos) {
            return &e;
        }
    }
    return nullptr;
}

int Append(Doc& d, std::vector<Element> elements, size_t index)
{
    for (auto& e : elements) {
        e.pos = d.nextPos++;
        EnsureLayer(d, e.layer);
    }
    d.elements.insert(d.elements.begin() + std::min(index, d.elements.size()), elements.begin(), elements.end());
    return (int)elements.size();
}

void AddLayersOf(Doc& d, const Content& c)
{
    for (const Layer& l : c.layers) {
        Layer& mine = EnsureLayer(d, l.name);
        if (!l.curveStyles.empty()) {
            mine.curveStyles = l.curveStyles;
        }
        if (!l.pointStyle.empty()) {
            mine.pointStyle = l.pointStyle;
        }
    }
}

static void AddSymbols(Doc& d, const std::vector<Symbol>& symbols)
{
    for (const Symbol& s : symbols) {
        auto same = std::find_if(d.symbols.begin(), d.symbols.end(), [&](const Symbol& m) { return m.name == s.name; });
        if (same == d.symbols.end()) {
            d.symbols.push_back(s);
        }
        else {
            *same = s;
        }
    }
}

bool Inside(const std::vector<Pt>& polygon, double x, double y)
{
    bool in = false;
    for (size_t i = 0, j = polygon.size() - 1; i < polygon.size(); j = i++) {
        const Pt &a = polygon[i], &b = polygon[j];
        if ((a.y > y) != (b.y > y) && x < (b.x - a.x) * (y - a.y) / (b.y - a.y) + a.x) {
            in = !in;
        }
    }
    return in;
}

bool AllInside(const std::vector<Pt>& block, const Element& e)
{
    bool in = block.size() > 2 && !e.pts.empty();
    for (size_t i = 0; in && i < e.pts.size(); i++) {
        in = Inside(block, e.pts[i].x, e.pts[i].y);
    }
    return in;
}

double Length(const std::vector<Pt>& pts)
{
    double length = 0;
    for (size_t i = 1; i < pts.size(); i++) {
        length += std::hypot(pts[i].x - pts[i - 1].x, pts[i].y - pts[i - 1].y);
    }
    return length;
}

double SignedArea(const std::vector<Pt>& pts)
{
    double twice = 0;
    for (size_t i = 0, j = pts.size() - 1; i < pts.size(); j = i++) {
        twice += pts[j].x * pts[i].y - pts[i].x * pts[j].y;
    }
    return twice / 2;
}

double Area(const std::vector<Pt>& pts)
{
    return std::fabs(SignedArea(pts));
}

Element Point(const std::string& layer, const std::string& name, double x, double y, double z)
{
    Element e;
    e.type = POINT;
    e.layer = layer;
    e.name = name;
    e.hasZ = true;
    e.pts.push_back(Pt{x, y, z});
    return e;
}

Element Frame(const std::string& layer, const std::string& name, double x0, double y0, double x1, double y1)
{
    Element e;
    e.type = CURVE;
    e.layer = layer;
    e.name = name;
    e.pts = {{x0, y0}, {x1, y0}, {x1, y1}, {x0, y1}, {x0, y0}};
    return e;
}

bool MapBounds(Doc& d, double& minX, double& minY, double& maxX, double& maxY)
{
    double x0 = INFINITY, y0 = INFINITY, x1 = -INFINITY, y1 = -INFINITY;
    for (const auto& e : d.elements) {
        Bounds(e, x0, y0, x1, y1);
    }
    if (x0 > x1) {
        return false;
    }
    minX = x0, minY = y0, maxX = x1, maxY = y1;
    return true;
}

const Element* FirstCurve(const Content& c)
{
    for (const auto& e : c.elements) {
        if (e.type == CURVE && e.pts.size() > 2) {
            return &e;
        }
    }
    return nullptr;
}

void Bounds(const Element& e, double& minX, double& minY, double& maxX, double& maxY)
{
    auto add = [&](double x, double y) {
        minX = std::min(minX, x), minY = std::min(minY, y), maxX = std::max(maxX, x), maxY = std::max(maxY, y);
    };
    if (e.type == MESH) {
        add(e.xMin, e.yMin);
        add(e.xMin + (e.xCount - 1) * e.stepX, e.yMin + (e.yCount - 1) * e.stepY);
    }
    for (const Pt& p : e.pts) {
        add(p.x, p.y);
    }
}

std::string U8(const char16_t* s)
{
    std::string out;
    for (; s && *s; s++) {
        uint32_t c = *s;
        if (c >= 0xD800 && c < 0xDC00 && s[1] >= 0xDC00 && s[1] < 0xE000) {
            c = 0x10000 + ((c - 0xD800) << 10) + (*++s - 0xDC00);
        }
        if (c < 0x80) {
            out += (char)c;
        }
        else if (c < 0x800) {
            out += (char)(0xC0 | c >> 6), out += (char)(0x80 | (c & 0x3F));
        }
        else if (c < 0x10000) {
            out += (char)(0xE0 | c >> 12), out += (char)(0x80 | (c >> 6 & 0x3F)), out += (char)(0x80 | (c & 0x3F));
        }
        else {
            out += (char)(0xF0 | c >> 18), out += (char)(0x80 | (c >> 12 & 0x3F)), out += (char)(0x80 | (c >> 6 & 0x3F)), out += (char)(0x80 | (c & 0x3F));
        }
    }
    return out;
}

char16_t* Bstr(const std::string& utf8)
{
    std::u16string text;
    for (size_t i = 0; i < utf8.size();) {
        unsigned char b = utf8[i];
        int n = b < 0x80 ? 0 : b < 0xE0 ? 1 : b < 0xF0 ? 2 : 3;
        uint32_t c = n == 0 ? b : b & (0x3F >> n);
        for (int k = 1; k <= n && i + k < utf8.size(); k++) {
            c = c << 6 | (utf8[i + k] & 0x3F);
        }
        i += n + 1;
        if (c >= 0x10000) {
            text += (char16_t)(0xD800 + ((c - 0x10000) >> 10));
            c = 0xDC00 + ((c - 0x10000) & 0x3FF);
        }
        text += (char16_t)c;
    }
    auto* block = (uint32_t*)std::malloc(4 + 2 * (text.size() + 1));
    block[0] = (uint32_t)(2 * text.size());
    auto* chars = (char16_t*)(block + 1);
    std::copy(text.begin(), text.end(), chars);
    chars[text.size()] = 0;
    return chars;
}

char* Bytes(const std::string& s, int* len)
{
    char* p = (char*)std::malloc(s.size() + 1);
    std::memcpy(p, s.c_str(), s.size() + 1);
    *len = (int)s.size();
    return p;
}

void Hand(const std::string& s, int64_t* buffer, int* len)
{
    *buffer = s.empty() ? 0 : (int64_t)(intptr_t)Bytes(s, len);
    if (s.empty()) {
        *len = 0;
    }
}

static std::string PositionList(const Doc& d, const std::function<bool(const Element&)>& keep)
{
    std::string s;
    for (const auto& e : d.elements) {
        if (keep(e)) {
            s += (s.empty() ? "" : ",") + std::to_string(e.pos);
        }
    }
    return s;
}

static int Found(Doc& d, const std::function<bool(const Element&)>& keep, int64_t** arr, int* size)
{
    d.found.clear();
    for (const auto& e : d.elements) {
        if (keep(e)) {
            d.found.push_back(e.pos);
        }
    }
    *arr = d.found.data();
    *size = (int)d.found.size();
    return !d.found.empty();
}

static void Reorder(Doc& d, const char16_t* layer, int withSub, int step)
{
    std::string name = U8(layer);
    auto in = [&](const Element& e) { return InLayer(e.layer, name, withSub); };
    auto& v = d.elements;
    if (step == 0) {
        std::stable_partition(v.begin(), v.end(), in);
    }
    else if (step == 2) {
        std::stable_partition(v.begin(), v.end(), [&](const Element& e) { return !in(e); });
    }
    else if (step == 1) {
        for (size_t i = v.size(); i-- > 1;) {
            if (in(v[i - 1]) && !in(v[i])) {
                std::swap(v[i - 1], v[i]);
            }
        }
    }
    else {
        for (size_t i = 1; i < v.size(); i++) {
            if (in(v[i]) && !in(v[i - 1])) {
                std::swap(v[i - 1], v[i]);
            }
        }
    }
}

} // namespace standin

using namespace standin;

EXPORT void* XyCreate()
{
    return new Doc();
}

EXPORT int DestroyXy(void* p)
{
    delete static_cast<Doc*>(p);
    return 1;
}

EXPORT void FileUtility_SetStartupDirectory(const char* path)
{
    startupDirectory = path ? path : "";
}

EXPORT void PointerFree(void* p)
{
    std::free(p);
}

EXPORT void PointerArrayDelete(void* p)
{
    std::free(p);
}

EXPORT int XyOpenFile(void* p, const char* path, int)
{
    Content c;
    if (!Load(path, c)) {
        return 0;
    }
    Doc& d = D(p);
    d = Doc();
    d.layers = c.layers;
    d.symbols = c.symbols;
    Append(d, c.elements, 0);
    return 1;
}

EXPORT int XySaveAs(void* p, const char* path, int)
{
    return WriteFile(path, Write(D(p)));
}

EXPORT int XyMerge(void* p, const char* path)
{
    Content c;
    if (!Load(path, c)) {
        return 0;
    }
    Doc& d = D(p);
    AddLayersOf(d, c);
    AddSymbols(d, c.symbols);
    Append(d, c.elements, d.elements.size());
    return 1;
}

EXPORT int XyInsertFileAfter(void* p, const char* path, int64_t pos)
{
    Doc& d = D(p);
    Content c;
    Element* after = At(d, pos);
    if ((!after && pos != 0) || !Load(path, c)) {
        return 0;
    }
    AddLayersOf(d, c);
    Append(d, c.elements, after ? after - d.elements.data() + 1 : 0);
    return 1;
}

EXPORT int XyInsertDataBottom(void* p, const char* data, int len, const char* newLayer)
{
    Content c = Parse(std::string(data, len));
    for (auto& e : c.elements) {
        e.layer = newLayer;
    }
    EnsureLayer(D(p), newLayer);
    return Append(D(p), c.elements, 0) > 0;
}

EXPORT int XySaveLayer(void* p, const char* path, const char* layer)
{
    Doc& d = D(p);
    if (!layer || !FindLayer(d, layer)) {
        return 0;
    }
    Content c;
    for (const auto& l : d.layers) {
        if (InLayer(l.name, layer, true)) {
            c.layers.push_back(l);
        }
    }
    for (const auto& e : d.elements) {
        if (InLayer(e.layer, layer, true)) {
            c.elements.push_back(e);
        }
    }
    return WriteFile(path, Write(c));
}

EXPORT int XyMergeSymbol(void* p, const char* path)
{
    Content c;
    if (!Load(path, c)) {
        return 0;
    }
    AddSymbols(D(p), c.symbols);
    return 1;
}

EXPORT void XyApplyStyleToFile(void* p, const char* target)
{
    Content c;
    if (!Load(target, c)) {
        return;
    }
    for (auto& l : D(p).layers) {
        if (const Layer* t = FindLayer(c, l.name)) {
            l.curveStyles = t->curveStyles;
            l.pointStyle = t->pointStyle;
        }
    }
}

EXPORT char16_t* XyToDfdString(void* p)
{
    return Bstr(Write(D(p)));
}

EXPORT char* XyExportFileData(void* p, int withLine, int withPoint)
{
    std::vector<const Element*> list;
    for (const auto& e : D(p).elements) {
        if ((withLine && e.type == CURVE) || (withPoint && e.type == POINT)) {
            list.push_back(&e);
        }
    }
    int len;
    return Bytes(WriteBlocks(list), &len);
}

EXPORT int XyAddLayer(void* p, const char* layer)
{
    Doc& d = D(p);
    if (!*layer || FindLayer(d, layer)) {
        return 0;
    }
    EnsureLayer(d, layer);
    return 1;
}

EXPORT int XyGetLayers(void* p, int64_t* buffer, int* len, int withStatus)
{
    std::string s;
    for (const auto& l : D(p).layers) {
        s += (s.empty() ? "" : "\n") + l.name + (withStatus ? ",10" : "");
    }
    Hand(s, buffer, len);
    return !s.empty();
}

EXPORT void XyDeleteLayer(void* p, const char16_t** layers, int count, int withSub)
{
    Doc& d = D(p);
    for (int i = 0; i < count; i++) {
        std::string name = U8(layers[i]);
        d.layers.erase(std::remove_if(d.layers.begin(), d.layers.end(), [&](const Layer& l) { return InLayer(l.name, name, withSub); }), d.layers.end());
        d.elements.erase(std::remove_if(d.elements.begin(), d.elements.end(), [&](const Element& e) { return InLayer(e.layer, name, withSub); }), d.elements.end());
    }
}

EXPORT void XyDeleteLayerElement(void* p, const char* layer, int withSub)
{
    auto& v = D(p).elements;
    v.erase(std::remove_if(v.begin(), v.end(), [&](const Element& e) { return InLayer(e.layer, layer, withSub); }), v.end());
}

EXPORT int XyMoveLayerUnderTargetLayer(void* p, const char* layer, const char* parent)
{
    Doc& d = D(p);
    if (!FindLayer(d, layer) || !FindLayer(d, parent)) {
        return 0;
    }
    std::string from = layer, to = std::string(parent) + "\\" + layer;
    for (auto& l : d.layers) {
        if (InLayer(l.name, from, true)) {
            l.name = to + l.name.substr(from.size());
        }
    }
    for (auto& e : d.elements) {
        if (InLayer(e.layer, from, true)) {
            e.layer = to + e.layer.substr(from.size());
        }
    }
    return 1;
}

EXPORT void XyLayerElementOrderTop(void* p, const char16_t* layer, int withSub)
{
    Reorder(D(p), layer, withSub, 2);
}

EXPORT void XyLayerElementOrderBottom(void* p, const char16_t* layer, int withSub)
{
    Reorder(D(p), layer, withSub, 0);
}

EXPORT void XyLayerElementOrderUp(void* p, const char16_t* layer, int withSub)
{
    Reorder(D(p), layer, withSub, 1);
}

EXPORT void XyLayerElementOrderDown(void* p, const char16_t* layer, int withSub)
{
    Reorder(D(p), layer, withSub, -1);
}

EXPORT int XyCurveAdd(void* p, const char* layer, const char* name, const double* x, const double* y, const double* z, int hasZ, int count)
{
    if (count <= 0) {
        return 0;
    }
    Element e;
    e.type = CURVE;
    e.layer = layer;
    e.name = name ? name : "";
    e.hasZ = hasZ;
    for (int i = 0; i < count; i++) {
        e.pts.push_back(Pt{x[i], y[i], hasZ ? z[i] : 0});
    }
    return Append(D(p), {e}, D(p).elements.size());
}

EXPORT int XyAddPoint(void* p, const char* layer, const char* name, double x, double y, double z)
{
    return Append(D(p), {Point(layer, name ? name : "", x, y, z)}, D(p).elements.size());
}

EXPORT int XyAddBufferData(void* p, const char* data)
{
    Content c = Parse(data);
    AddLayersOf(D(p), c);
    return Append(D(p), c.elements, D(p).elements.size());
}

EXPORT int XyAddDataAsSymble(void* p, const char* data, const char* name, int overwrite)
{
    auto& symbols = D(p).symbols;
    for (size_t i = 0; i < symbols.size(); i++) {
        if (symbols[i].name == name) {
            if (overwrite) {
                symbols[i].elements = Parse(data).elements;
            }
            return (int)i + 1;
        }
    }
    symbols.push_back(Symbol{name, Parse(data).elements});
    return (int)symbols.size();
}

EXPORT char16_t* XyListAllElements(void* p)
{
    return Bstr(PositionList(D(p), [](const Element&) { return true; }));
}

EXPORT int XyLayer_GetCurves(void* p, const char* layer, char** buffer, int* len, int withChild)
{
    std::vector<const Element*> list;
    for (const auto& e : D(p).elements) {
        if (e.type == CURVE && InLayer(e.layer, layer, withChild)) {
            list.push_back(&e);
        }
    }
    *buffer = list.empty() ? nullptr : Bytes(WriteBlocks(list), len);
    return (int)list.size();
}

static const Element* PointNamed(Doc& d, const char* name)
{
    for (const auto& e : d.elements) {
        if (e.type == POINT && e.name == name) {
            return &e;
        }
    }
    return nullptr;
}

EXPORT int XyFindPointByName(void* p, const char* name, char** buffer, int* len)
{
    const Element* e = PointNamed(D(p), name);
    if (!e) {
        return 0;
    }
    *buffer = Bytes(Num(e->pts[0].x) + "," + Num(e->pts[0].y) + "," + Num(e->pts[0].z), len);
    return 1;
}

EXPORT char16_t* XYFindPoint(void* p, const char* name, int needZ)
{
    const Element* e = PointNamed(D(p), name);
    if (!e) {
        return nullptr;
    }
    return Bstr(Num(e->pts[0].x) + "," + Num(e->pts[0].y) + (needZ ? "," + Num(e->pts[0].z) : ""));
}

EXPORT int XyFindPointByInfo(void* p, int64_t* pos, const char* name, double x, double y, const char* layer)
{
    for (const auto& e : D(p).elements) {
        if (e.type == POINT && e.name == name && e.layer == layer && std::fabs(e.pts[0].x - x) < 1e-6 && std::fabs(e.pts[0].y - y) < 1e-6) {
            *pos = e.pos;
            return 1;
        }
    }
    return 0;
}

EXPORT int XyGetElementByPosition(void* p, int64_t* buffer, int* len, int64_t pos)
{
    const Element* e = At(D(p), pos);
    if (!e) {
        return 0;
    }
    Hand(WriteBlock(*e), buffer, len);
    return 1;
}

EXPORT int XySetElement(void* p, const char* data, int len, int64_t pos)
{
    Element* e = At(D(p), pos);
    Content c = Parse(std::string(data, len));
    if (!e || c.elements.empty()) {
        return 0;
    }
    Element changed = c.elements[0];
    changed.pos = e->pos;
    changed.layer = e->layer;
    *e = changed;
    return 1;
}

EXPORT int XyGetElementsRange(void* p, const int64_t* positions, int count, double* minX, double* minY, double* maxX, double* maxY)
{
    double x0 = INFINITY, y0 = INFINITY, x1 = -INFINITY, y1 = -INFINITY;
    for (int i = 0; i < count; i++) {
        if (const Element* e = At(D(p), positions[i])) {
            Bounds(*e, x0, y0, x1, y1);
        }
    }
    if (x0 > x1) {
        return 0;
    }
    *minX = x0, *minY = y0, *maxX = x1, *maxY = y1;
    return 1;
}

EXPORT double XyGetCurveLength(void* p, int64_t pos)
{
    const Element* e = At(D(p), pos);
    return e && e->type == CURVE ? Length(e->pts) : 0;
}

EXPORT char16_t* XySearchElement(void* p, const char* text, int ignoreCase, int wholeWord)
{
    auto fold = [&](std::string v) {
        if (ignoreCase) {
            std::transform(v.begin(), v.end(), v.begin(), [](unsigned char c) { return (char)std::tolower(c); });
        }
        return v;
    };
    std::string wanted = fold(text);
    std::string s = PositionList(D(p), [&](const Element& e) {
        std::string name = fold(e.name);
        return wholeWord ? name == wanted : name.find(wanted) != std::string::npos;
    });
    return s.empty() ? nullptr : Bstr(s);
}

EXPORT int XySearchElementByType(void* p, int type, int64_t** arr, int* size)
{
    return Found(D(p), [&](const Element& e) { return e.type == type; }, arr, size);
}

EXPORT int XySearchElementExcludingType(void* p, const int* types, int count, int64_t** arr, int* size)
{
    return Found(D(p), [&](const Element& e) { return std::find(types, types + count, e.type) == types + count; }, arr, size);
}

EXPORT int XySearchElementByLayer(void* p, const char* layer, int64_t** arr, int* size)
{
    return Found(D(p), [&](const Element& e) { return e.layer == layer; }, arr, size);
}

EXPORT char16_t* XyGetElement(void* p, const char* filterXml)
{
    std::string filter = filterXml;
    size_t from = filter.find("<Layer>"), to = filter.find("</Layer>");
    std::vector<std::string> layers;
    if (from != std::string::npos && to != std::string::npos && to > from) {
        layers = Split(filter.substr(from + 7, to - from - 7), ',');
    }
    return Bstr(PositionList(D(p), [&](const Element& e) { return std::find(layers.begin(), layers.end(), e.layer) != layers.end(); }));
}

EXPORT int XyGetElementsByRange(void* p, int64_t borderPos, const char* layer, int type, int64_t* buffer, int* len)
{
    Doc& d = D(p);
    const Element* border = At(d, borderPos);
    std::vector<const Element*> list;
    for (const auto& e : d.elements) {
        if (border && border->type == CURVE && e.type == type && e.layer == layer && AllInside(border->pts, e)) {
            list.push_back(&e);
        }
    }
    Hand(WriteBlocks(list), buffer, len);
    return !list.empty();
}
