/*
 * NativeUtility.dll, TitaniumAlloy's own native helper, for Linux (built with gcc and libpng,
 * mapped by dllmap in App.config). Paths may come with the device's backslashes; they are read
 * with forward slashes. Each call returns 0, or an error code.
 */
#include <png.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <unistd.h>

#define ERROR_FILE_NOT_FOUND 2
#define ERROR_WRITE_FAULT 29
#define ERROR_BAD_FORMAT 11
#define ICON_SIZE 32

static char *unix_path(const char *path)
{
    char *p = strdup(path), *c;
    for (c = p; *c; c++)
        if (*c == '\\') *c = '/';
    return p;
}

/* Writes rows of 4-byte pixels, blue, green, red and alpha in that order, as an RGBA PNG. */
static unsigned int write_png(const char *path, int height, int width, int stride, const unsigned char *bgra)
{
    char *file = unix_path(path);
    FILE *out = fopen(file, "wb");
    free(file);
    if (!out) return ERROR_WRITE_FAULT;
    png_structp png = png_create_write_struct(PNG_LIBPNG_VER_STRING, NULL, NULL, NULL);
    png_infop info = png ? png_create_info_struct(png) : NULL;
    if (!info || setjmp(png_jmpbuf(png)))
    {
        png_destroy_write_struct(&png, &info);
        fclose(out);
        return ERROR_WRITE_FAULT;
    }
    png_init_io(png, out);
    png_set_IHDR(png, info, width, height, 8, PNG_COLOR_TYPE_RGB_ALPHA, PNG_INTERLACE_NONE,
                 PNG_COMPRESSION_TYPE_DEFAULT, PNG_FILTER_TYPE_DEFAULT);
    png_write_info(png, info);
    png_set_bgr(png);
    for (int y = 0; y < height; y++)
        png_write_row(png, (png_const_bytep)(bgra + (size_t)y * stride));
    png_write_end(png, NULL);
    png_destroy_write_struct(&png, &info);
    fclose(out);
    return 0;
}

unsigned int WriteImage(const char *path, int height, int width, int stride, void *scan0)
{
    return write_png(path, height, width, stride, scan0);
}

/* A shortcut holds "<length>#<target> [arguments]", the target quoted when it has spaces. */
unsigned int SaveShortcutIcon(const char *shortcut, const char *png)
{
    char *file = unix_path(shortcut), line[1024], *target, *end;
    FILE *in = fopen(file, "r");
    free(file);
    if (!in) return ERROR_FILE_NOT_FOUND;
    if (!fgets(line, sizeof line, in)) line[0] = 0;
    fclose(in);
    target = strchr(line, '#');
    if (!target) return ERROR_BAD_FORMAT;
    target++;
    if (*target == '"')
        end = strchr(++target, '"');
    else
        end = target + strcspn(target, " \r\n");
    if (end) *end = 0;
    file = unix_path(target);
    int found = access(file, F_OK) == 0;
    free(file);
    if (!found) return ERROR_FILE_NOT_FOUND;
    /* The device's programs carry no icon resources: the icon is a blank placeholder. */
    unsigned char blank[ICON_SIZE * ICON_SIZE * 4] = { 0 };
    return write_png(png, ICON_SIZE, ICON_SIZE, ICON_SIZE * 4, blank);
}
