/* Stand-in for the native library jtresupdate.dll: UpdateProjectVersions writes a file version and
   a product version into a project file's version keys. Built with gcc into libjtresupdate.so
   beside TCTasks.dll, where Mono finds it for [DllImport("jtresupdate.dll")]. */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

static const char FileKey[] = "FileVersion=";
static const char ProductKey[] = "ProductVersion=";

/* Replaces the value after each "FileVersion=" and "ProductVersion=", which runs to the next ';'
   or '<' as in a .cbproj's VerInfo_Keys; a version of length zero leaves its key as it was.
   Returns non-zero once the file was read and written, 0 when it could not be. */
int UpdateProjectVersions(const char *projectFilePath, int projectFilePathLength,
    const char *fileVersion, int fileVersionLength,
    const char *productVersion, int productVersionLength)
{
    char *path = strndup(projectFilePath, projectFilePathLength);
    FILE *file = fopen(path, "rb");
    char *text, *p;
    long size;
    if (file == NULL) {
        free(path);
        return 0;
    }
    fseek(file, 0, SEEK_END);
    size = ftell(file);
    rewind(file);
    text = malloc(size + 1);
    size = fread(text, 1, size, file);
    text[size] = '\0';
    fclose(file);
    file = fopen(path, "wb");
    free(path);
    if (file == NULL) {
        free(text);
        return 0;
    }
    for (p = text; *p != '\0'; ) {
        const char *version;
        int length;
        if (strncmp(p, FileKey, sizeof FileKey - 1) == 0) {
            p += fprintf(file, "%s", FileKey);
            version = fileVersion;
            length = fileVersionLength;
        } else if (strncmp(p, ProductKey, sizeof ProductKey - 1) == 0) {
            p += fprintf(file, "%s", ProductKey);
            version = productVersion;
            length = productVersionLength;
        } else {
            fputc(*p++, file);
            continue;
        }
        if (length > 0) {
            fwrite(version, 1, length, file);
            p += strcspn(p, ";<");
        }
    }
    free(text);
    return fclose(file) == 0;
}
