// Stand-in for the native drawing engine's streamed import (EltaVikDraw): GB2312 tab-separated text
// turned into points and curves on layer Import; it is no real engine.
#include "standin.h"

#include <algorithm>
#include <iconv.h>

using namespace standin;

enum { STREAM_OK = 0, STREAM_INVALID_HANDLE = 1, STREAM_ALREADY_CLOSED = 3, STREAM_UNKNOWN_TYPE = 4 };

struct Stream
{
    void* view;
    int type;
    std::string bytes;
    bool closed = false;
};

static std::string FromGb2312(const std::string& bytes)
{
    iconv_t cd = iconv_open("UTF-8", "GB2312");
    std::string out(bytes.size() * 2 + 1, '\0');
    char *in = const_cast<char*>(bytes.data()), *to = &out[0];
    size_t inLeft = bytes.size(), outLeft = out.size();
    iconv(cd, &in, &inLeft, &to, &outLeft);
    iconv_close(cd);
    out.resize(out.size() - outLeft);
    return out;
}

static std::vector<Element> Import(int type, const std::vector<std::string>& lines)
{
    std::vector<Element> added;
    if (type == 1 && !lines.empty()) {
        auto fields = Split(lines[0], '\t');
        int x = -1, y = -1, z = -1, name = -1;
        for (int k = 0; k < (int)fields.size(); k++) {
            std::string f = fields[k];
            std::transform(f.begin(), f.end(), f.begin(), [](unsigned char c) { return (char)std::toupper(c); });
            int& slot = f == "X" ? x : f == "Y" ? y : f == "Z" ? z : name;
            slot = slot < 0 ? k : slot;
        }
        for (size_t i = 1; i < lines.size() && x >= 0 && y >= 0; i++) {
            auto v = Split(lines[i], '\t');
            auto at = [&](int k) { auto n = Numbers(k >= 0 && k < (int)v.size() ? v[k] : ""); return n.empty() ? 0.0 : n[0]; };
            if ((int)v.size() > std::max(x, y)) {
                added.push_back(Point("Import", name >= 0 && name < (int)v.size() ? v[name] : "", at(x), at(y), at(z)));
            }
        }
    }
    for (size_t i = 0; type == 2 && i < lines.size(); i++) {
        auto v = Split(lines[i], '\t');
        auto n = Numbers(v.size() > 3 ? v[0] + "\t" + v[1] + "\t" + v[2] : lines[i], '\t');
        if (n.size() == 3) {
            added.push_back(Point("Import", v.size() > 3 ? v[3] : "", n[0], n[1], n[2]));
        }
    }
    for (size_t i = 0; type == 3 && i + 1 < lines.size();) {
        Element e;
        e.type = CURVE;
        e.layer = "Import";
        e.name = lines[i];
        auto head = Numbers(lines[i + 1], '\t');
        i += 2;
        for (int k = 0; head.size() == 2 && k < (int)head[0] && i < lines.size(); k++, i++) {
            auto n = Numbers(lines[i], '\t');
            if (n.size() >= 2) {
                e.pts.push_back(Pt{n[0], n[1], n.size() > 2 ? n[2] : 0});
                e.hasZ = e.hasZ || n.size() > 2;
            }
        }
        if (head.size() == 2 && (head[1] == 1) != (SignedArea(e.pts) < 0)) {
            std::reverse(e.pts.begin(), e.pts.end());
        }
        if (!e.pts.empty()) {
            added.push_back(e);
        }
    }
    return added;
}

EXPORT int64_t Stream_Open(void* view, int type, int* error)
{
    *error = !view ? STREAM_INVALID_HANDLE : type < 1 || type > 3 ? STREAM_UNKNOWN_TYPE : STREAM_OK;
    return *error ? 0 : (int64_t)(intptr_t) new Stream{view, type};
}

EXPORT int Stream_Write(int64_t handle, const char* data, int size)
{
    auto* s = (Stream*)(intptr_t)handle;
    if (!s) {
        return STREAM_INVALID_HANDLE;
    }
    if (s->closed) {
        return STREAM_ALREADY_CLOSED;
    }
    s->bytes.append(data, size);
    return STREAM_OK;
}

EXPORT int Stream_Close(int64_t handle)
{
    auto* s = (Stream*)(intptr_t)handle;
    if (!s) {
        return STREAM_INVALID_HANDLE;
    }
    if (s->closed) {
        return STREAM_ALREADY_CLOSED;
    }
    s->closed = true;
    std::vector<std::string> lines;
    for (const auto& line : Split(FromGb2312(s->bytes), '\n')) {
        if (!line.empty()) {
            lines.push_back(line);
        }
    }
    Append(D(s->view), Import(s->type, lines), D(s->view).elements.size());
    return STREAM_OK;
}
