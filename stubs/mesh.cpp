// Stand-in for the native drawing engine: meshes, contours, block statistics and faults, computed
// from the document it holds and the data it is given; it is no real engine.
#include "standin.h"

#include <algorithm>
#include <cmath>
#include <cstring>
#include <fstream>

using namespace standin;

struct MeshMetadata
{
    int rows, columns;
    double minX, maxX, minY, maxY, dx, dy, zMin, zMax;
};

static Element* FirstMesh(Doc& d)
{
    for (auto& e : d.elements) {
        if (e.type == MESH) {
            return &e;
        }
    }
    return nullptr;
}

static Element* MeshAt(Doc& d, int64_t pos)
{
    Element* e = At(d, pos);
    return e && e->type == MESH ? e : nullptr;
}

static double& Node(Element& m, int i, int j)
{
    return m.z[(size_t)i * m.yCount + j];
}

static double Bilinear(Element* m, double x, double y)
{
    if (!m) {
        return NAN;
    }
    double fx = (x - m->xMin) / m->stepX, fy = (y - m->yMin) / m->stepY;
    if (!(fx >= 0 && fy >= 0 && fx <= m->xCount - 1 && fy <= m->yCount - 1)) {
        return NAN;
    }
    int i = std::min((int)fx, std::max(m->xCount - 2, 0)), j = std::min((int)fy, std::max(m->yCount - 2, 0));
    double tx = fx - i, ty = fy - j;
    auto z = [&](int a, int b) { return Node(*m, std::min(a, m->xCount - 1), std::min(b, m->yCount - 1)); };
    return (z(i, j) * (1 - tx) + z(i + 1, j) * tx) * (1 - ty) + (z(i, j + 1) * (1 - tx) + z(i + 1, j + 1) * tx) * ty;
}

static Element NewMesh(const char* layer, double xMin, double yMin, int xCount, int yCount, double stepX, double stepY, double zMin, double zMax)
{
    Element m;
    m.type = MESH;
    m.layer = layer ? layer : "";
    m.xMin = xMin, m.yMin = yMin, m.xCount = xCount, m.yCount = yCount;
    m.stepX = stepX, m.stepY = stepY, m.zMin = zMin, m.zMax = zMax;
    return m;
}

static std::string MeshHeader(const Element& m)
{
    std::string block = WriteBlock(m);
    size_t from = block.find('\n') + 1;
    return block.substr(from, block.find('\n', from) - from);
}

EXPORT int64_t XyCreateMesh(void* p, const char* layer, const double* values, double xMin, double yMin, int xCount, int yCount, double stepX, double stepY, double zMin, double zMax)
{
    Element m = NewMesh(layer, xMin, yMin, xCount, yCount, stepX, stepY, zMin, zMax);
    m.z.assign(values, values + (size_t)xCount * yCount);
    Append(D(p), {m}, D(p).elements.size());
    return D(p).elements.back().pos;
}

EXPORT bool XyAddMesh(void* p, const char* layer, const MeshMetadata* meta, const double* x, const double* y, const double* z)
{
    if (meta->rows <= 0 || meta->columns <= 0) {
        return false;
    }
    Element m = NewMesh(layer, x[0], y[0], meta->rows, meta->columns, meta->dx, meta->dy, meta->zMin, meta->zMax);
    m.z.assign(z, z + (size_t)meta->rows * meta->columns);
    Append(D(p), {m}, D(p).elements.size());
    return true;
}

EXPORT bool XyGetMesh(void* p, MeshMetadata* meta, double** x, double** y, double** z)
{
    Doc& d = D(p);
    Element* m = FirstMesh(d);
    if (!m) {
        return false;
    }
    d.meshX.clear(), d.meshY.clear();
    for (int i = 0; i < m->xCount; i++) {
        d.meshX.push_back(m->xMin + i * m->stepX);
    }
    for (int j = 0; j < m->yCount; j++) {
        d.meshY.push_back(m->yMin + j * m->stepY);
    }
    *meta = MeshMetadata{m->xCount, m->yCount, d.meshX.front(), d.meshX.back(), d.meshY.front(), d.meshY.back(), m->stepX, m->stepY, m->zMin, m->zMax};
    *x = d.meshX.data(), *y = d.meshY.data(), *z = m->z.data();
    return true;
}

EXPORT int XyGetMeshData(void* p, double* xMin, double* yMin, int* xNum, int* yNum, double* xStep, double* yStep, int64_t* values, double* zMin, double* zMax)
{
    Element* m = FirstMesh(D(p));
    if (!m) {
        return 0;
    }
    *xMin = m->xMin, *yMin = m->yMin, *xNum = m->xCount, *yNum = m->yCount, *xStep = m->stepX, *yStep = m->stepY;
    *values = (int64_t)(intptr_t)m->z.data();
    *zMin = m->zMin, *zMax = m->zMax;
    return 1;
}

EXPORT int XyGetMeshInfo(void* p, int64_t* buffer, int* len)
{
    Element* m = FirstMesh(D(p));
    if (!m) {
        return 0;
    }
    Hand(MeshHeader(*m), buffer, len);
    return 1;
}

EXPORT int XySetMeshInfo(void* p, const char* info)
{
    Element* m = FirstMesh(D(p));
    auto v = Numbers(info ? info : "");
    if (!m || v.size() != 8) {
        return 0;
    }
    m->zMin = v[6], m->zMax = v[7];
    return 1;
}

EXPORT double Mesh_GetZ(void* p, double x, double y)
{
    return Bilinear(FirstMesh(D(p)), x, y);
}

EXPORT double Mesh_GetZ1(void* p, double x, double y)
{
    Element* m = FirstMesh(D(p));
    if (!m) {
        return NAN;
    }
    int i = (int)std::lround((x - m->xMin) / m->stepX), j = (int)std::lround((y - m->yMin) / m->stepY);
    return i >= 0 && j >= 0 && i < m->xCount && j < m->yCount ? Node(*m, i, j) : NAN;
}

EXPORT bool XyGetMeshZValue(void* p, const double* x, const double* y, double* z, int size)
{
    Element* m = FirstMesh(D(p));
    for (int i = 0; m && i < size; i++) {
        z[i] = Bilinear(m, x[i], y[i]);
    }
    return m != nullptr;
}

EXPORT void XyMeshSmooth(void* p, int64_t pos, double factor, int times)
{
    Element* m = MeshAt(D(p), pos);
    for (int t = 0; m && t < times; t++) {
        std::vector<double> smoothed = m->z;
        for (int i = 0; i < m->xCount; i++) {
            for (int j = 0; j < m->yCount; j++) {
                double sum = 0;
                int n = 0;
                for (auto [a, b] : {std::pair{i - 1, j}, {i + 1, j}, {i, j - 1}, {i, j + 1}}) {
                    if (a >= 0 && b >= 0 && a < m->xCount && b < m->yCount && !std::isnan(Node(*m, a, b))) {
                        sum += Node(*m, a, b), n++;
                    }
                }
                if (n > 0) {
                    smoothed[(size_t)i * m->yCount + j] = (1 - factor) * Node(*m, i, j) + factor * sum / n;
                }
            }
        }
        m->z = smoothed;
    }
}

EXPORT void XyCreateContour(void* p, int64_t pos, double step, int)
{
    Doc& d = D(p);
    Element* m = MeshAt(d, pos);
    if (!m || step <= 0) {
        return;
    }
    std::vector<Element> lines;
    for (int i = 0; i + 1 < m->xCount; i++) {
        for (int j = 0; j + 1 < m->yCount; j++) {
            double x0 = m->xMin + i * m->stepX, y0 = m->yMin + j * m->stepY, x1 = x0 + m->stepX, y1 = y0 + m->stepY;
            Pt c[4] = {{x0, y0, Node(*m, i, j)}, {x1, y0, Node(*m, i + 1, j)}, {x1, y1, Node(*m, i + 1, j + 1)}, {x0, y1, Node(*m, i, j + 1)}};
            double lo = INFINITY, hi = -INFINITY;
            for (const Pt& q : c) {
                lo = std::min(lo, q.z), hi = std::max(hi, q.z);
            }
            if (std::isnan(lo + hi)) {
                continue;
            }
            for (double level = std::ceil(lo / step) * step; level <= hi; level += step) {
                std::vector<Pt> cut;
                for (int k = 0; k < 4; k++) {
                    const Pt &a = c[k], &b = c[(k + 1) % 4];
                    if ((a.z < level) != (b.z < level)) {
                        double t = (level - a.z) / (b.z - a.z);
                        cut.push_back(Pt{a.x + t * (b.x - a.x), a.y + t * (b.y - a.y), level});
                    }
                }
                for (size_t k = 0; k + 1 < cut.size(); k += 2) {
                    Element line;
                    line.type = CURVE;
                    line.layer = m->layer + "\\Contour";
                    line.name = Num(level);
                    line.hasZ = true;
                    line.pts = {cut[k], cut[k + 1]};
                    lines.push_back(line);
                }
            }
        }
    }
    Append(d, lines, d.elements.size());
}

EXPORT void XyFilterContourLines(void* p, const char16_t* layer, double minValue, double maxValue)
{
    std::string name = U8(layer);
    auto& v = D(p).elements;
    v.erase(std::remove_if(v.begin(), v.end(), [&](const Element& e) {
        return e.type == CURVE && e.layer == name && !e.pts.empty() && (e.pts[0].z < minValue || e.pts[0].z > maxValue);
    }), v.end());
}

EXPORT void XyMapMeshValueRange(void* p, double minValue, double maxValue, int mode)
{
    Element* m = FirstMesh(D(p));
    if (!m) {
        return;
    }
    for (double& z : m->z) {
        if (mode == 1 && (z < minValue || z > maxValue)) {
            z = NAN;
        }
        else if (mode == 2) {
            z = std::clamp(z, minValue, maxValue);
        }
    }
}

EXPORT int XyCreateCurveFillZ(void* p, const char* layer, double x1, double y1, double x2, double y2)
{
    Element* m = FirstMesh(D(p));
    if (!m) {
        return 0;
    }
    Element curve;
    curve.type = CURVE;
    curve.layer = layer;
    curve.hasZ = true;
    int n = std::max(1, (int)std::ceil(std::hypot(x2 - x1, y2 - y1) / std::min(m->stepX, m->stepY)));
    for (int i = 0; i <= n; i++) {
        double x = x1 + (x2 - x1) * i / n, y = y1 + (y2 - y1) * i / n;
        curve.pts.push_back(Pt{x, y, Bilinear(m, x, y)});
    }
    Append(D(p), {curve}, D(p).elements.size());
    return 1;
}

EXPORT int XyCreateFavorableArea(void* source, void* target, const char* layer, double zMin, double zMax)
{
    Element* m = FirstMesh(D(source));
    double x0 = INFINITY, y0 = INFINITY, x1 = -INFINITY, y1 = -INFINITY;
    for (int i = 0; m && i < m->xCount; i++) {
        for (int j = 0; j < m->yCount; j++) {
            if (Node(*m, i, j) >= zMin && Node(*m, i, j) <= zMax) {
                double x = m->xMin + i * m->stepX, y = m->yMin + j * m->stepY;
                x0 = std::min(x0, x), y0 = std::min(y0, y), x1 = std::max(x1, x), y1 = std::max(y1, y);
            }
        }
    }
    if (x0 > x1) {
        return 0;
    }
    Append(D(target), {Frame(layer, "Favorable", x0, y0, x1, y1)}, D(target).elements.size());
    return (int)D(target).elements.back().pos;
}

static bool Closed(const Element& e)
{
    return e.type == CURVE && e.pts.size() > 3 && e.pts.front().x == e.pts.back().x && e.pts.front().y == e.pts.back().y;
}

EXPORT char16_t* StatisticCsv(void* p, const char16_t** layers, int count, int childNode, int mode, int)
{
    std::vector<std::string> chosen;
    for (int i = 0; i < count; i++) {
        chosen.push_back(U8(layers[i]));
    }
    auto picked = [&](const std::string& layer) {
        return chosen.empty() || std::any_of(chosen.begin(), chosen.end(), [&](const std::string& c) { return InLayer(layer, c, childNode); });
    };
    Doc& d = D(p);
    std::string csv = mode == 5 ? "Layer,Count" : mode == 4 ? "Name,X,Y,Z" : mode == 6 ? "Name,Length" : mode == 0 ? "Layer,Name,Type" : "Name,Area";
    if (mode == 5) {
        for (const auto& l : d.layers) {
            if (picked(l.name)) {
                csv += "\n" + l.name + "," + std::to_string(std::count_if(d.elements.begin(), d.elements.end(), [&](const Element& e) { return e.layer == l.name; }));
            }
        }
    }
    for (const auto& e : d.elements) {
        if (mode == 5 || !picked(e.layer)) {
            continue;
        }
        if (mode == 0) {
            csv += "\n" + e.layer + "," + e.name + "," + std::to_string(e.type);
        }
        else if (mode == 4 && e.type == POINT) {
            csv += "\n" + e.name + "," + Num(e.pts[0].x) + "," + Num(e.pts[0].y) + "," + Num(e.pts[0].z);
        }
        else if (mode == 6 && e.type == CURVE) {
            csv += "\n" + e.name + "," + Num(Length(e.pts));
        }
        else if (mode >= 1 && mode <= 3 && Closed(e)) {
            csv += "\n" + e.name + "," + Num(Area(e.pts));
        }
    }
    return Bstr(csv);
}

static std::vector<Pt> BlockOf(const char* blockLine)
{
    Content block = Parse(blockLine ? blockLine : "");
    const Element* border = FirstCurve(block);
    return border ? border->pts : std::vector<Pt>();
}

EXPORT double StaticTradeArea(void*, const char* blockLine)
{
    double area = 0;
    for (const auto& e : Parse(blockLine).elements) {
        if (e.type == CURVE && e.pts.size() > 2) {
            area += Area(e.pts);
        }
    }
    return area;
}

EXPORT double StaticTradeAreaByContour(void* p, const char* blockLine, const char* contourLayer, const char*)
{
    std::vector<Pt> block = BlockOf(blockLine);
    double area = 0;
    for (const auto& e : D(p).elements) {
        if (Closed(e) && contourLayer && e.layer == contourLayer && AllInside(block, e)) {
            area += Area(e.pts);
        }
    }
    return area;
}

EXPORT double CaculateVolume(void* p, const char* blockLine)
{
    std::vector<Pt> block = BlockOf(blockLine);
    Element* m = FirstMesh(D(p));
    double volume = 0;
    for (int i = 0; m && block.size() > 2 && i < m->xCount; i++) {
        for (int j = 0; j < m->yCount; j++) {
            if (!std::isnan(Node(*m, i, j)) && Inside(block, m->xMin + i * m->stepX, m->yMin + j * m->stepY)) {
                volume += Node(*m, i, j) * m->stepX * m->stepY;
            }
        }
    }
    return volume;
}

EXPORT char16_t* StaticWellsZ(void* p, const char* blockLine)
{
    std::vector<Pt> block = BlockOf(blockLine);
    Element* m = FirstMesh(D(p));
    std::string s;
    for (const auto& e : D(p).elements) {
        if (e.type == POINT && AllInside(block, e)) {
            double z = Bilinear(m, e.pts[0].x, e.pts[0].y);
            s += e.name + "," + Num(e.pts[0].x) + "," + Num(e.pts[0].y) + "," + Num(std::isnan(z) ? e.pts[0].z : z) + "\n";
        }
    }
    return Bstr(s);
}

EXPORT char16_t* XYStaticBlockWells(void* p, const char* blockLines)
{
    std::vector<Pt> block = BlockOf(blockLines);
    std::vector<std::string> names;
    for (const auto& e : D(p).elements) {
        if (e.type == POINT && AllInside(block, e) && std::find(names.begin(), names.end(), e.name) == names.end()) {
            names.push_back(e.name);
        }
    }
    std::string s;
    for (const auto& n : names) {
        s += (s.empty() ? "" : ",") + n;
    }
    return Bstr(s);
}

static bool Same(const Pt& a, const Pt& b)
{
    return std::fabs(a.x - b.x) < 1e-9 && std::fabs(a.y - b.y) < 1e-9;
}

EXPORT char16_t* ConnectPolygons(const char* blockLine)
{
    std::vector<Element> curves;
    for (const auto& e : Parse(blockLine).elements) {
        if (e.type == CURVE && !e.pts.empty()) {
            curves.push_back(e);
        }
    }
    for (bool joined = true; joined;) {
        joined = false;
        for (size_t a = 0; a < curves.size() && !joined; a++) {
            for (size_t b = 0; b < curves.size() && !joined; b++) {
                auto &x = curves[a].pts, y = curves[b].pts;
                if (a == b || Closed(curves[a])) {
                    continue;
                }
                if (Same(x.back(), y.back()) || Same(x.front(), y.front())) {
                    std::reverse(y.begin(), y.end());
                }
                if (Same(x.back(), y.front())) {
                    x.insert(x.end(), y.begin() + 1, y.end());
                }
                else if (Same(x.front(), y.back())) {
                    x.insert(x.begin(), y.begin(), y.end() - 1);
                }
                else {
                    continue;
                }
                curves[a].hasZ = curves[a].hasZ || curves[b].hasZ;
                curves.erase(curves.begin() + b);
                joined = true;
            }
        }
    }
    std::vector<const Element*> list;
    for (const auto& e : curves) {
        list.push_back(&e);
    }
    return Bstr(WriteBlocks(list));
}

EXPORT char16_t* CreateVoronoi(void*, const char* borderLine, const char* points)
{
    std::vector<Pt> border = BlockOf(borderLine);
    std::vector<Element> sites;
    for (const auto& e : Parse(points).elements) {
        if (e.type == POINT) {
            sites.push_back(e);
        }
    }
    std::string s;
    for (const auto& site : sites) {
        std::vector<Pt> cell = border;
        if (!cell.empty() && Same(cell.front(), cell.back())) {
            cell.pop_back();
        }
        const Pt& a = site.pts[0];
        for (const auto& other : sites) {
            const Pt& b = other.pts[0];
            if (&other == &site || Same(a, b)) {
                continue;
            }
            auto side = [&](const Pt& q) { return (b.x - a.x) * (q.x - (a.x + b.x) / 2) + (b.y - a.y) * (q.y - (a.y + b.y) / 2); };
            std::vector<Pt> kept;
            for (size_t i = 0; i < cell.size(); i++) {
                const Pt &c = cell[i], &n = cell[(i + 1) % cell.size()];
                if (side(c) <= 0) {
                    kept.push_back(c);
                }
                if ((side(c) < 0 && side(n) > 0) || (side(c) > 0 && side(n) < 0)) {
                    double t = side(c) / (side(c) - side(n));
                    kept.push_back(Pt{c.x + t * (n.x - c.x), c.y + t * (n.y - c.y), 0});
                }
            }
            cell = kept;
        }
        if (cell.size() > 2) {
            Element e;
            e.type = CURVE;
            e.name = site.name;
            e.pts = cell;
            e.pts.push_back(cell.front());
            s += WriteBlock(e);
        }
    }
    return Bstr(s);
}

EXPORT int CutOutFileByLine(const char* data, int len, const char* sourceFile, const char* destFile, int type)
{
    std::vector<Pt> block = BlockOf(std::string(data, len).c_str());
    Content c;
    if (block.empty() || !Load(sourceFile, c)) {
        return -1;
    }
    auto& v = c.elements;
    v.erase(std::remove_if(v.begin(), v.end(), [&](const Element& e) { return AllInside(block, e) != (type == 1); }), v.end());
    return WriteFile(destFile, Write(c)) ? 0 : -1;
}

static double Strike(const Element& e)
{
    double angle = std::atan2(e.pts.back().y - e.pts.front().y, e.pts.back().x - e.pts.front().x) * 180 / std::acos(-1.0);
    return angle < 0 ? angle + 180 : angle >= 180 ? angle - 180 : angle;
}

EXPORT int XyCreateFaultStatistic(void* p, const char* statisticFile, const char* faultLayer, int markType)
{
    Doc& d = D(p);
    if (!FindLayer(d, faultLayer)) {
        return 0;
    }
    std::string s;
    std::vector<Element> marks;
    for (const auto& e : d.elements) {
        if (e.type != CURVE || e.layer != faultLayer || e.pts.size() < 2) {
            continue;
        }
        double length = Length(e.pts);
        s += e.name + "," + Num(length) + "," + Num(Strike(e)) + "\n";
        double rest = length / 2;
        for (size_t i = 1; markType == 1 && i < e.pts.size(); i++) {
            double piece = std::hypot(e.pts[i].x - e.pts[i - 1].x, e.pts[i].y - e.pts[i - 1].y);
            if (rest <= piece) {
                double t = piece > 0 ? rest / piece : 0;
                marks.push_back(Point(faultLayer, e.name, e.pts[i - 1].x + t * (e.pts[i].x - e.pts[i - 1].x), e.pts[i - 1].y + t * (e.pts[i].y - e.pts[i - 1].y), 0));
                break;
            }
            rest -= piece;
        }
    }
    Append(d, marks, d.elements.size());
    return WriteFile(statisticFile, s);
}

static int Delimit(void* p, const char* faultLayer, const double* start, const double* end, int count, double (*measure)(const Element&))
{
    Doc& d = D(p);
    if (!faultLayer || !FindLayer(d, faultLayer)) {
        return 0;
    }
    for (auto& e : d.elements) {
        if (e.type != CURVE || e.layer != faultLayer || e.pts.empty()) {
            continue;
        }
        double v = measure(e);
        for (int k = 0; k < count; k++) {
            if (v >= start[k] && v <= end[k]) {
                e.layer = std::string(faultLayer) + "\\" + Num(start[k]) + "-" + Num(end[k]);
                EnsureLayer(d, e.layer);
                break;
            }
        }
    }
    return 1;
}

EXPORT int XyCreateFaultDelimit(void* p, const char* faultLayer, const double* start, const double* end, int count)
{
    return Delimit(p, faultLayer, start, end, count, [](const Element& e) {
        double sum = 0;
        for (const Pt& q : e.pts) {
            sum += q.z;
        }
        return sum / e.pts.size();
    });
}

EXPORT int XyCreateFaultDelimitByAngle(void* p, const char* faultLayer, const double* start, const double* end, int count)
{
    return Delimit(p, faultLayer, start, end, count, [](const Element& e) { return e.pts.size() < 2 ? 0 : Strike(e); });
}

EXPORT int XyCreateFaultDelimitByLength(void* p, const char* faultLayer, const double* start, const double* end, int count)
{
    return Delimit(p, faultLayer, start, end, count, [](const Element& e) { return Length(e.pts); });
}
