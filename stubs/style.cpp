// Stand-in for the native drawing engine: layer styles, element colours, legend, border and well
// groups, computed from the document it holds; it is no real engine.
#include "standin.h"

#include <cmath>
#include <random>

using namespace standin;

static Layer* StyledLayer(void* p, const char* layer)
{
    return layer ? FindLayer(D(p), layer) : nullptr;
}

EXPORT int XyCreateLayerCurveStyle(void* p, const char* layer, int type, const char* data, int len)
{
    Layer* l = StyledLayer(p, layer);
    if (!l) {
        return 0;
    }
    l->curveStyles.push_back(std::to_string(type) + " " + std::string(data, len));
    return 1;
}

EXPORT int XySetLayerHowtoViewCurve(void* p, const char* layer, const char* data, int len, int index)
{
    Layer* l = StyledLayer(p, layer);
    if (!l || index < 0) {
        return 0;
    }
    if ((size_t)index < l->curveStyles.size()) {
        l->curveStyles[index] = std::string(data, len);
    }
    else {
        l->curveStyles.push_back(std::string(data, len));
    }
    return 1;
}

EXPORT int XySetLayerHowtoViewPoint(void* p, const char* layer, const char* data, int len, int replace)
{
    Layer* l = StyledLayer(p, layer);
    if (!l) {
        return 0;
    }
    std::string style(data, len);
    l->pointStyle = replace || l->pointStyle.empty() ? style : l->pointStyle + "\n" + style;
    return 1;
}

EXPORT int XyGetLayerStyleData(void* p, const char* layer, int64_t* curveBuffer, int* curveLen, int64_t* pointBuffer, int* pointLen)
{
    Layer* l = StyledLayer(p, layer);
    if (!l) {
        return 0;
    }
    Hand(Join(l->curveStyles, 0), curveBuffer, curveLen);
    Hand(l->pointStyle, pointBuffer, pointLen);
    return 1;
}

EXPORT int XyCurveMappingRandColor(void* p, const char* layer, int includeSub)
{
    if (!StyledLayer(p, layer)) {
        return 0;
    }
    static std::mt19937 random{std::random_device{}()};
    for (auto& e : D(p).elements) {
        if (e.type == CURVE && InLayer(e.layer, layer, includeSub)) {
            e.color = Color{true, (int)(random() % 256), (int)(random() % 256), (int)(random() % 256)};
        }
    }
    return 1;
}

EXPORT void XySaveElementsEmbellish(void* p, const char* layer, int includeSub)
{
    Doc& d = D(p);
    for (const auto& e : d.elements) {
        if (InLayer(e.layer, layer, includeSub)) {
            d.embellish[e.pos] = e.color;
        }
    }
}

EXPORT void XyRestoreElementsEmbellish(void* p)
{
    Doc& d = D(p);
    for (const auto& kept : d.embellish) {
        if (Element* e = At(d, kept.first)) {
            e->color = kept.second;
        }
    }
}

EXPORT void XyClearLayerElementsEmbellish(void* p, const char* layer, int includeSub)
{
    Doc& d = D(p);
    for (const auto& e : d.elements) {
        if (InLayer(e.layer, layer, includeSub)) {
            d.embellish.erase(e.pos);
        }
    }
}

struct Legend
{
    std::vector<std::string> names;
    int columns = 0;
    double entryWidth = 0, entryHeight = 0, height = 0;
};

static bool Measure(double width, int rows, const char* layerNames, Legend& legend)
{
    for (const auto& name : Split(layerNames ? layerNames : "", ',')) {
        if (!name.empty()) {
            legend.names.push_back(name);
        }
    }
    int n = (int)legend.names.size();
    if (rows <= 0 || n == 0) {
        return false;
    }
    legend.columns = (n + rows - 1) / rows;
    legend.entryWidth = width / legend.columns;
    legend.entryHeight = legend.entryWidth / 4;
    legend.height = std::min(n, rows) * legend.entryHeight;
    return true;
}

EXPORT char16_t* XyLegendMeasure(void*, double width, int rows, const char* layerNames)
{
    Legend legend;
    return Bstr(Measure(width, rows, layerNames, legend) ? Num(width) + "," + Num(legend.height) : "");
}

EXPORT void XyLegendAdd(void* p, double x, double y, double width, int rows, const char* layerNames)
{
    Legend legend;
    if (!Measure(width, rows, layerNames, legend)) {
        return;
    }
    std::vector<Element> added = {Frame("Legend", "Legend", x, y, x + width, y - legend.height)};
    for (size_t i = 0; i < legend.names.size(); i++) {
        added.push_back(Point("Legend", legend.names[i], x + (i / rows + 0.5) * legend.entryWidth, y - (i % rows + 0.5) * legend.entryHeight, 0));
    }
    Append(D(p), added, D(p).elements.size());
}

EXPORT void XyBorderAdd(void* p, const char* layer, double clip)
{
    Doc& d = D(p);
    double x0, y0, x1, y1;
    if (MapBounds(d, x0, y0, x1, y1)) {
        Append(d, {Frame(layer, "Border", x0 - clip, y0 - clip, x1 + clip, y1 + clip)}, d.elements.size());
    }
}

EXPORT int XyWellGroupAdd(void* p, const char* layer, const char* data, int len)
{
    Element e;
    e.type = WELL_GROUP;
    e.layer = layer;
    e.data = std::string(data, len);
    while (!e.data.empty() && e.data.back() == '\n') {
        e.data.pop_back();
    }
    Append(D(p), {e}, D(p).elements.size());
    return (int)D(p).elements.back().pos;
}
