// Stand-in for the native drawing engine: facies grids from CSV samples (inverse-distance or nearest
// sample), facies lines and legends, computed from the data it is given; it is no real modeller.
#include "standin.h"

#include <algorithm>
#include <cmath>
#include <cstring>

using namespace standin;

typedef void (*Progress)(int done, int total);

struct FaciesItem
{
    char* name;
    int id;
};

struct Facies
{
    std::vector<std::string> names;
    double xMin = 0, yMin = 0, step = 1;
    int xCount = 0, yCount = 0;
    std::vector<int> ids;
    bool stop = false;
};

static int IdOf(Facies& f, const std::string& name)
{
    auto at = std::find(f.names.begin(), f.names.end(), name);
    if (at == f.names.end()) {
        f.names.push_back(name);
        return (int)f.names.size();
    }
    return (int)(at - f.names.begin()) + 1;
}

static std::string GridText(const Facies& f)
{
    std::string s;
    for (size_t k = 0; k < f.names.size(); k++) {
        s += "Facies " + std::to_string(k + 1) + "," + f.names[k] + "\n";
    }
    s += "Grid " + Num(f.xMin) + "," + Num(f.yMin) + "," + std::to_string(f.xCount) + "," + std::to_string(f.yCount) + "," + Num(f.step) + "\n";
    for (int i = 0; i < f.xCount; i++) {
        for (int j = 0; j < f.yCount; j++) {
            s += (j ? "," : "") + std::to_string(f.ids[(size_t)i * f.yCount + j]);
        }
        s += "\n";
    }
    return s;
}

static Facies* Generate(const char16_t* csvPath, const char16_t* kevPath, const char16_t* borderPath, double interval, int neighbours, int power, int isBorder, Progress progress)
{
    std::string csv;
    if (!ReadFile(U8(csvPath), csv) || interval <= 0) {
        if (progress) {
            progress(-1, 0);
        }
        return nullptr;
    }
    auto* f = new Facies();
    std::vector<Pt> samples;
    for (const auto& line : Split(csv, '\n')) {
        auto fields = Split(line, ',');
        auto xy = Numbers(fields.size() == 3 ? fields[0] + "," + fields[1] : "");
        if (xy.size() == 2) {
            samples.push_back(Pt{xy[0], xy[1], (double)IdOf(*f, fields[2])});
        }
    }
    std::vector<Pt> border;
    Content shape;
    if (isBorder && borderPath && Load(U8(borderPath), shape) && FirstCurve(shape)) {
        border = FirstCurve(shape)->pts;
    }
    double x0 = INFINITY, y0 = INFINITY, x1 = -INFINITY, y1 = -INFINITY;
    for (const Pt& q : border.empty() ? samples : border) {
        x0 = std::min(x0, q.x), y0 = std::min(y0, q.y), x1 = std::max(x1, q.x), y1 = std::max(y1, q.y);
    }
    if (x0 <= x1) {
        f->xMin = x0, f->yMin = y0, f->step = interval;
        f->xCount = (int)std::floor((x1 - x0) / interval) + 1;
        f->yCount = (int)std::floor((y1 - y0) / interval) + 1;
    }
    f->ids.assign((size_t)f->xCount * f->yCount, 0);
    for (int i = 0; i < f->xCount && !f->stop; i++) {
        for (int j = 0; j < f->yCount; j++) {
            double x = x0 + i * interval, y = y0 + j * interval;
            if (!border.empty() && !Inside(border, x, y)) {
                continue;
            }
            std::vector<std::pair<double, int>> near;
            for (const Pt& q : samples) {
                near.push_back({std::hypot(q.x - x, q.y - y), (int)q.z});
            }
            std::sort(near.begin(), near.end());
            near.resize(std::min(near.size(), (size_t)std::max(neighbours, 1)));
            std::vector<double> weight(f->names.size() + 1, 0);
            for (const auto& [distance, id] : near) {
                weight[id] += distance == 0 ? INFINITY : 1 / std::pow(distance, power);
            }
            f->ids[(size_t)i * f->yCount + j] = (int)(std::max_element(weight.begin() + 1, weight.end()) - weight.begin());
        }
        if (progress) {
            progress(i + 1, f->xCount);
        }
    }
    WriteFile(U8(kevPath), GridText(*f));
    return f;
}

EXPORT void* KedCSVIDWGenerateFacies(const char16_t* csvPath, const char16_t* kevPath, const char16_t* borderPath, double interval, int, int neighbours, int power, int isBorder, Progress progress)
{
    return Generate(csvPath, kevPath, borderPath, interval, neighbours, power, isBorder, progress);
}

EXPORT void* KedCSVNNGenerateFacies(const char16_t* csvPath, const char16_t* kevPath, const char16_t* borderPath, double interval, double, int, int, int isBorder, Progress progress)
{
    return Generate(csvPath, kevPath, borderPath, interval, 1, 1, isBorder, progress);
}

EXPORT void StopGenerateFacies(void* handle)
{
    if (handle) {
        static_cast<Facies*>(handle)->stop = true;
    }
}

EXPORT void* KedProcessExistingGrd(void* p, const char16_t* grdPath, const char16_t* kevPath, Progress progress)
{
    std::string text;
    if (!ReadFile(U8(grdPath), text)) {
        return nullptr;
    }
    auto* f = new Facies();
    for (const auto& line : Split(text, '\n')) {
        if (line.rfind("Facies ", 0) == 0 && line.find(',') != std::string::npos) {
            f->names.push_back(line.substr(line.find(',') + 1));
        }
        else if (line.rfind("Grid ", 0) == 0) {
            auto h = Numbers(line.substr(5));
            if (h.size() == 5) {
                f->xMin = h[0], f->yMin = h[1], f->xCount = (int)h[2], f->yCount = (int)h[3], f->step = h[4];
            }
        }
        else {
            for (double id : Numbers(line)) {
                f->ids.push_back((int)id);
            }
        }
    }
    f->ids.resize((size_t)f->xCount * f->yCount, 0);
    WriteFile(U8(kevPath), GridText(*f));
    std::vector<Element> lines;
    auto edge = [&](double ax, double ay, double bx, double by) {
        Element e;
        e.type = CURVE;
        e.layer = "Facies";
        e.pts = {{ax, ay}, {bx, by}};
        lines.push_back(e);
    };
    double h = f->step / 2;
    for (int i = 0; i < f->xCount; i++) {
        for (int j = 0; j < f->yCount; j++) {
            double x = f->xMin + i * f->step, y = f->yMin + j * f->step;
            int id = f->ids[(size_t)i * f->yCount + j];
            if (i + 1 < f->xCount && id != f->ids[(size_t)(i + 1) * f->yCount + j]) {
                edge(x + h, y - h, x + h, y + h);
            }
            if (j + 1 < f->yCount && id != f->ids[(size_t)i * f->yCount + j + 1]) {
                edge(x - h, y + h, x + h, y + h);
            }
        }
        if (progress) {
            progress(i + 1, f->xCount);
        }
    }
    Append(D(p), lines, D(p).elements.size());
    return f;
}

static FaciesItem* Items(const std::vector<std::pair<std::string, int>>& pairs, int* count)
{
    *count = (int)pairs.size();
    if (pairs.empty()) {
        return nullptr;
    }
    auto* items = (FaciesItem*)std::malloc(sizeof(FaciesItem) * pairs.size());
    for (size_t k = 0; k < pairs.size(); k++) {
        items[k].name = strdup(pairs[k].first.c_str());
        items[k].id = pairs[k].second;
    }
    return items;
}

EXPORT FaciesItem* GetFaciesTypeMap(void* handle, int* count)
{
    std::vector<std::pair<std::string, int>> pairs;
    for (size_t k = 0; handle && k < static_cast<Facies*>(handle)->names.size(); k++) {
        pairs.push_back({static_cast<Facies*>(handle)->names[k], (int)k + 1});
    }
    return Items(pairs, count);
}

EXPORT void FreeFaciesTypeMap(FaciesItem* items, int count)
{
    for (int k = 0; items && k < count; k++) {
        std::free(items[k].name);
    }
    std::free(items);
}

EXPORT void XyFaciesLegendAdd(void* p, double width, const FaciesItem* items, int count)
{
    std::vector<Element> points;
    for (int k = 0; k < count; k++) {
        points.push_back(Point("FaciesLegend", items[k].name, k * width / count, 0, items[k].id));
    }
    Append(D(p), points, D(p).elements.size());
}

EXPORT FaciesItem* FindFaciesLegend(void* p, int* count)
{
    std::vector<std::pair<std::string, int>> pairs;
    for (const auto& e : D(p).elements) {
        if (e.type == POINT && e.layer == "FaciesLegend") {
            pairs.push_back({e.name, (int)e.pts[0].z});
        }
    }
    return Items(pairs, count);
}
