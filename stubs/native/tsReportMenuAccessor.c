/*
 * Stand-in for tsReportMenuAccessor.dll, the native helper of the cloud plug-in (parts 011, 012), called by
 * DllImport (cdecl, ANSI strings, one-byte booleans). Enterprise.dll.config maps it here for Mono.
 * - The operator and the data connection: LogoutOperator signs the operator out (no operator is kept here);
 *   EstablishDataConnection opens the data folder given (it must exist) and TerminateDataConnection closes it.
 * - File-extension look-ups answer from the open data folder and the system data: the data files of an
 *   extension are the files "<name>.<EXT>" in the folder ('|'-separated), their location the folder, their
 *   description the extension's line in TS.NAM (Accounting/Miscellaneous under TSPATH_ROOT, default data/);
 *   the default file names of an extension that TS.NAM does not register come with an error.
 *   Returned strings are allocated here and freed by FreeTChar.
 * - The design information of a report design (GetSolvinorReportDesignInfo): the three XML strings (report
 *   parameters, data files used, filters) are read from the file "<design>.xml" beside the design, one after the
 *   other, separated by lines holding "%%". A missing design or information file gives false and an
 *   <Error Text="…"/> in the parameters string; the strings are freed by FreeSolvinorReportDesignInfo.
 */
#include <dirent.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <sys/stat.h>

static char data_folder[4096];

unsigned char LogoutOperator(void)
{
    return 1;
}

unsigned char EstablishDataConnection(const char *path, const char *user, const char *pwd)
{
    struct stat st;
    if (path == NULL || stat(path, &st) != 0 || !S_ISDIR(st.st_mode))
        return 0;
    snprintf(data_folder, sizeof data_folder, "%s", path);
    return 1;
}

unsigned char TerminateDataConnection(void)
{
    data_folder[0] = 0;
    return 1;
}

static char *copy(const char *s)
{
    char *p = malloc(strlen(s) + 1);
    strcpy(p, s);
    return p;
}

/* The files of the open data folder whose extension is ext, '|'-separated. */
static char *files_with_extension(const char *ext)
{
    size_t size = 1, len = 0;
    char *list = calloc(1, 1);
    DIR *dir = data_folder[0] ? opendir(data_folder) : NULL;
    struct dirent *e;
    while (dir && (e = readdir(dir)) != NULL) {
        const char *dot = strrchr(e->d_name, '.');
        if (dot == NULL || dot == e->d_name || strcasecmp(dot + 1, ext) != 0)
            continue;
        size_t n = strlen(e->d_name);
        list = realloc(list, size += n + 1);
        if (len)
            list[len++] = '|';
        strcpy(list + len, e->d_name);
        len += n;
    }
    if (dir)
        closedir(dir);
    return list;
}

static char *registered_description(const char *ext);

void GetDefaultFileNamesForFileExtension(const char *ext, char **names, char **errors)
{
    char text[256];
    char *description = registered_description(ext);
    snprintf(text, sizeof text, "The file type %s is not registered.", ext);
    *names = files_with_extension(ext);
    *errors = copy(!data_folder[0] ? "No data folder is open." : description ? "" : text);
    free(description);
}

void GetFileNamesForFileExtensionAndCode(const char *ext, const char *code, char **names, char **errors)
{
    GetDefaultFileNamesForFileExtension(ext, names, errors);
}

/* The user is asked for the file when the folder holds more than one file of the extension. */
unsigned char GetAskFileForFileExtension(const char *ext)
{
    char *names = files_with_extension(ext);
    unsigned char ask = strchr(names, '|') != NULL;
    free(names);
    return ask;
}

void GetFileLocationForFileExtension(const char *ext, char **location)
{
    *location = copy(data_folder);
}

/* The description of ext in TS.NAM, or NULL when TS.NAM does not register ext. */
static char *registered_description(const char *ext)
{
    char path[4096], line[512];
    char *description = NULL;
    const char *root = getenv("TSPATH_ROOT");
    snprintf(path, sizeof path, "%s/Accounting/Miscellaneous/TS.NAM", root && *root ? root : "data");
    FILE *f = fopen(path, "r");
    while (f && description == NULL && fgets(line, sizeof line, f)) {
        size_t n = strlen(ext);
        if (strncasecmp(line, ext, n) != 0 || (line[n] != ' ' && line[n] != '\t'))
            continue;
        char *d = line + n + strspn(line + n, " \t");
        d[strcspn(d, " \t\r\n")] = 0;
        for (char *c = d; *c; c++)
            if (*c == '_')
                *c = ' ';
        description = copy(d);
    }
    if (f)
        fclose(f);
    return description;
}

void GetFileDescriptorForFileExtension(const char *ext, char **descriptor)
{
    *descriptor = registered_description(ext);
    if (*descriptor == NULL)
        *descriptor = copy("");
}

void FreeTChar(char **p)
{
    free(*p);
    *p = NULL;
}

static char *error_xml(const char *text, const char *path)
{
    char *p = malloc(strlen(text) + strlen(path) + 64);
    sprintf(p, "<ReportParameters><Error Text=\"%s%s\"/></ReportParameters>", path, text);
    return p;
}

unsigned char GetSolvinorReportDesignInfo(const char *design, char **params, char **files, char **filters)
{
    char info[4096];
    struct stat st;
    *params = *files = *filters = NULL;
    if (stat(design, &st) != 0) {
        *params = error_xml(" not found.", design);
        return 0;
    }
    snprintf(info, sizeof info, "%s.xml", design);
    FILE *f = fopen(info, "rb");
    if (f == NULL) {
        *params = error_xml(": the design information cannot be read.", design);
        return 0;
    }
    fseek(f, 0, SEEK_END);
    long n = ftell(f);
    fseek(f, 0, SEEK_SET);
    char *text = calloc(1, n + 1);
    fread(text, 1, n, f);
    fclose(f);
    char **out[3] = { params, files, filters };
    char *start = text;
    for (int i = 0; i < 3; i++) {
        char *sep = strstr(start, "\n%%");
        if (sep != NULL)
            *sep = 0;
        *out[i] = copy(start);
        if (sep == NULL)
            break;
        start = sep + 3 + strspn(sep + 3, "\r\n");
    }
    free(text);
    if (*files == NULL)
        *files = copy("");
    if (*filters == NULL)
        *filters = copy("");
    return 1;
}

void FreeSolvinorReportDesignInfo(char **params, char **files, char **filters)
{
    FreeTChar(params);
    FreeTChar(files);
    FreeTChar(filters);
}
