// Stand-in for the native drawing engine: plain drawing through libgdiplus and one-page PDF files.
// It draws what the document holds, plainly; it is no real renderer.
#include "standin.h"

#include <algorithm>
#include <cmath>
#include <fstream>
#include <mutex>
#include <sstream>

using namespace standin;

extern "C" {
struct GdiplusStartupInput
{
    uint32_t version;
    void* debugEventCallback;
    int suppressBackgroundThread, suppressExternalCodecs;
};
struct PointF
{
    float x, y;
};
int GdiplusStartup(unsigned long* token, const GdiplusStartupInput* input, void* output);
int GdipCreateBitmapFromScan0(int width, int height, int stride, int format, void* scan0, void** bitmap);
int GdipGetImageGraphicsContext(void* image, void** graphics);
int GdipCreateFromHDC(void* hdc, void** graphics);
int GdipGraphicsClear(void* graphics, uint32_t argb);
int GdipCreatePen1(uint32_t argb, float width, int unit, void** pen);
int GdipDrawLines(void* graphics, void* pen, const PointF* points, int count);
int GdipCreateSolidFill(uint32_t argb, void** brush);
int GdipFillRectangle(void* graphics, void* brush, float x, float y, float width, float height);
int GdipDeletePen(void* pen);
int GdipDeleteBrush(void* brush);
int GdipDeleteGraphics(void* graphics);
int GdipDisposeImage(void* image);
}

static const int PixelFormat32bppARGB = 0x26200A;

EXPORT int GetMapSize(void* p, double* xMin, double* yMin, double* xMax, double* yMax)
{
    return MapBounds(D(p), *xMin, *yMin, *xMax, *yMax);
}

EXPORT void XyEnableMeshPackage(void* p, int enable)
{
    D(p).meshPackage = enable;
}

EXPORT void FaciesEnableDrawRuler(void* p, int state)
{
    D(p).ruler = state;
}

// map coordinates to the pixels of a rectangle, the whole map scaled to fit
struct View
{
    double x0 = 0, y0 = 0, scale = 1, left = 0, top = 0, height = 0;

    View(void* p, double l, double t, double w, double h)
    {
        double x1 = 1, y1 = 1;
        GetMapSize(p, &x0, &y0, &x1, &y1);
        scale = std::min(w / std::max(x1 - x0, 1e-9), h / std::max(y1 - y0, 1e-9));
        left = l, top = t, height = (y1 - y0) * scale;
    }

    double X(double x) const { return left + (x - x0) * scale; }
    double Y(double y) const { return top + height - (y - y0) * scale; }
};

static uint32_t Argb(const Color& c)
{
    return c.set ? 0xFF000000u | c.r << 16 | c.g << 8 | c.b : 0xFF000000u;
}

static void Fill(void* g, uint32_t argb, float x, float y, float w, float h)
{
    void* brush = nullptr;
    GdipCreateSolidFill(argb, &brush);
    GdipFillRectangle(g, brush, x, y, w, h);
    GdipDeleteBrush(brush);
}

static void Line(void* g, uint32_t argb, const std::vector<PointF>& pts)
{
    void* pen = nullptr;
    GdipCreatePen1(argb, 1, 2, &pen);
    GdipDrawLines(g, pen, pts.data(), (int)pts.size());
    GdipDeletePen(pen);
}

static void Render(void* p, void* g, int left, int top, int width, int height, int inflate)
{
    Doc& d = D(p);
    Fill(g, 0xFFFFFFFF, left, top, width, height);
    int pad = std::max(0, std::min(inflate, std::min(width, height) / 2 - 1));
    View v(p, left + pad, top + pad, width - 2 * pad - 1, height - 2 * pad - 1);
    for (const auto& e : d.elements) {
        if (e.type == CURVE && e.pts.size() > 1) {
            std::vector<PointF> pts;
            for (const Pt& q : e.pts) {
                pts.push_back(PointF{(float)v.X(q.x), (float)v.Y(q.y)});
            }
            Line(g, Argb(e.color), pts);
        }
        else if (e.type == POINT) {
            Fill(g, Argb(e.color), (float)v.X(e.pts[0].x) - 1, (float)v.Y(e.pts[0].y) - 1, 3, 3);
        }
        for (int i = 0; d.meshPackage && e.type == MESH && i < e.xCount; i++) {
            for (int j = 0; j < e.yCount; j++) {
                Fill(g, 0xFF808080, (float)v.X(e.xMin + i * e.stepX), (float)v.Y(e.yMin + j * e.stepY), 1, 1);
            }
        }
    }
    if (d.ruler) {
        float y = top + height - pad - 4;
        Line(g, 0xFF000000, {{(float)left + pad + 4, y}, {(float)left + pad + 4 + width / 5, y}});
    }
}

static void Startup()
{
    static std::once_flag once;
    std::call_once(once, [] {
        unsigned long token = 0;
        GdiplusStartupInput input{1, nullptr, 0, 0};
        GdiplusStartup(&token, &input, nullptr);
    });
}

EXPORT void* GetBitmap(void* p, int width, int height, int inflate)
{
    Startup();
    void *bitmap = nullptr, *g = nullptr;
    if (width <= 0 || height <= 0 || GdipCreateBitmapFromScan0(width, height, 0, PixelFormat32bppARGB, nullptr, &bitmap) != 0) {
        return nullptr;
    }
    GdipGetImageGraphicsContext(bitmap, &g);
    Render(p, g, 0, 0, width, height, inflate);
    GdipDeleteGraphics(g);
    return bitmap;
}

EXPORT void DeleteHBITMAP(void* bitmap)
{
    GdipDisposeImage(bitmap);
}

EXPORT int XyDrawFile(void* p, void* hdc, int left, int top, int width, int height)
{
    Startup();
    void* g = nullptr;
    if (GdipCreateFromHDC(hdc, &g) != 0 || !g) {
        return 0;
    }
    Render(p, g, left, top, width, height, 0);
    GdipDeleteGraphics(g);
    return 1;
}

struct Page
{
    double width, height;
    std::string content;
};

static bool WritePdf(const std::string& path, const std::vector<Page>& pages)
{
    std::string pdf = "%PDF-1.4\n", kids;
    std::vector<size_t> offsets;
    auto object = [&](const std::string& body) {
        offsets.push_back(pdf.size());
        pdf += std::to_string(offsets.size()) + " 0 obj\n" + body + "\nendobj\n";
    };
    for (size_t k = 0; k < pages.size(); k++) {
        kids += std::to_string(3 + 2 * k) + " 0 R ";
    }
    object("<< /Type /Catalog /Pages 2 0 R >>");
    object("<< /Type /Pages /Kids [" + kids + "] /Count " + std::to_string(pages.size()) + " >>");
    for (size_t k = 0; k < pages.size(); k++) {
        object("<< /Type /Page /Parent 2 0 R /MediaBox [0 0 " + Num(pages[k].width) + " " + Num(pages[k].height) + "] /Contents " + std::to_string(4 + 2 * k) + " 0 R >>");
        object("<< /Length " + std::to_string(pages[k].content.size()) + " >>\nstream\n" + pages[k].content + "\nendstream");
    }
    size_t xref = pdf.size();
    pdf += "xref\n0 " + std::to_string(offsets.size() + 1) + "\n0000000000 65535 f \n";
    for (size_t offset : offsets) {
        char line[24];
        std::snprintf(line, sizeof line, "%010zu 00000 n \n", offset);
        pdf += line;
    }
    pdf += "trailer\n<< /Size " + std::to_string(offsets.size() + 1) + " /Root 1 0 R >>\nstartxref\n" + std::to_string(xref) + "\n%%EOF\n";
    return WriteFile(path, pdf);
}

EXPORT int SavePDFFile(void* p, const char* filePath, int paperType, int, int, double left, double right, double top, double bottom, int)
{
    const double mm = 72 / 25.4;
    Page page{paperType == 1 ? 842.0 : 595.0, paperType == 1 ? 1191.0 : 842.0, "0 0 0 RG 1 w\n"};
    View v(p, left * mm, bottom * mm, page.width - (left + right) * mm, page.height - (top + bottom) * mm);
    for (const auto& e : D(p).elements) {
        for (size_t i = 0; e.type == CURVE && i < e.pts.size(); i++) {
            page.content += Num(v.X(e.pts[i].x)) + " " + Num(v.top + (e.pts[i].y - v.y0) * v.scale) + (i == 0 ? " m\n" : " l\n");
        }
        if (e.type == CURVE && !e.pts.empty()) {
            page.content += "S\n";
        }
    }
    return WritePdf(filePath, {page});
}

EXPORT int MergePDFFiles(const char16_t** list, int count, const char16_t* filePath)
{
    std::vector<Page> pages;
    for (int i = 0; i < count; i++) {
        std::string pdf;
        if (!ReadFile(U8(list[i]), pdf)) {
            return 0;
        }
        for (size_t box = pdf.find("/MediaBox ["), s = 0; box != std::string::npos; box = pdf.find("/MediaBox [", box + 1)) {
            auto size = Numbers(pdf.substr(box + 11, pdf.find(']', box) - box - 11), ' ');
            s = pdf.find("stream\n", box) + 7;
            if (size.size() == 4) {
                pages.push_back(Page{size[2], size[3], pdf.substr(s, pdf.find("\nendstream", s) - s)});
            }
        }
    }
    return WritePdf(U8(filePath), pages);
}
