/* Stand-in for the native shredder library ShredderVolume.dll / ShredderVolume64.dll that 012_Shredder calls:
 * the exports AddFile, ClearList, SetMethod, StartShredderFiles and StopShredderFiles, for Mono on Linux.
 * A run works through the queued files on its own thread: each file is overwritten with the passes of the
 * chosen method, each pass synced to the disk before the next one, and then deleted; the file-deleted
 * callback gets the path as it was queued and the progress callback the percentage done, then -1 when the
 * run ends (done or stopped).
 * Build: gcc -shared -fPIC -O2 -o libShredderVolume.so ShredderVolume.c -lpthread */
#include <pthread.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>
#include <unistd.h>

typedef int32_t BOOL;
typedef BOOL (*DeleteFileCallback)(const uint16_t *path);
typedef BOOL (*UpdateProgressCallback)(int32_t progress);

/* 012's DeleteMethods: FAST = 1 ... NORMAL = 8. */
enum { FAST = 1, GOST, DO_D_E, BRUCE_SCHNEIDER, VSITR, DO_D_ECE, PETER_GUTMANN, NORMAL };
/* A pass writes one byte value, or: */
enum { RANDOM = -1, DATA = -2, FINAL_DATA = -3 };

static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
static uint16_t **files;
static size_t count, capacity;
static int32_t method = NORMAL;
static uint8_t data_byte, final_byte = 1;
static uint16_t rewrite = 1;
static pthread_t worker;
static int running;
static volatile int stop_requested;

struct run {
    uint16_t **files;
    size_t count;
    int passes[40];
    int pass_count;
    DeleteFileCallback deleted;
    UpdateProgressCallback progress;
};

static size_t wlen(const uint16_t *s)
{
    size_t n = 0;
    while (s[n]) n++;
    return n;
}

static uint16_t *wdup(const uint16_t *s)
{
    size_t n = (wlen(s) + 1) * sizeof(uint16_t);
    uint16_t *copy = malloc(n);
    if (copy) memcpy(copy, s, n);
    return copy;
}

/* UTF-16 as marshalled for LPWStr, to the UTF-8 that the file system takes. */
static char *to_utf8(const uint16_t *s)
{
    size_t n = wlen(s);
    char *out = malloc(n * 3 + 1), *p = out;
    if (!out) return NULL;
    for (size_t i = 0; i < n; i++) {
        uint32_t c = s[i];
        if (c >= 0xD800 && c < 0xDC00 && i + 1 < n && s[i + 1] >= 0xDC00 && s[i + 1] < 0xE000)
            c = 0x10000 + ((c - 0xD800) << 10) + (s[++i] - 0xDC00);
        if (c < 0x80) *p++ = (char)c;
        else if (c < 0x800) { *p++ = (char)(0xC0 | c >> 6); *p++ = (char)(0x80 | (c & 0x3F)); }
        else if (c < 0x10000) { *p++ = (char)(0xE0 | c >> 12); *p++ = (char)(0x80 | (c >> 6 & 0x3F)); *p++ = (char)(0x80 | (c & 0x3F)); }
        else { *p++ = (char)(0xF0 | c >> 18); *p++ = (char)(0x80 | (c >> 12 & 0x3F)); *p++ = (char)(0x80 | (c >> 6 & 0x3F)); *p++ = (char)(0x80 | (c & 0x3F)); }
    }
    *p = 0;
    return out;
}

static void free_list(uint16_t **list, size_t n)
{
    for (size_t i = 0; i < n; i++) free(list[i]);
    free(list);
}

/* The passes of each method; data, finalData and rewrite shape FAST and NORMAL. */
static int make_passes(int *passes)
{
    static const int gost[] = { 0x00, RANDOM };
    static const int dod_e[] = { 0x00, 0xFF, RANDOM };
    static const int schneier[] = { 0xFF, 0x00, RANDOM, RANDOM, RANDOM, RANDOM, RANDOM };
    static const int vsitr[] = { 0x00, 0xFF, 0x00, 0xFF, 0x00, 0xFF, 0xAA };
    static const int dod_ece[] = { 0x00, 0xFF, RANDOM, RANDOM, 0x00, 0xFF, RANDOM };
    static const int gutmann[] = { RANDOM, RANDOM, RANDOM, RANDOM, 0x55, 0xAA, 0x92, 0x49, 0x24, 0x00, 0x11,
        0x22, 0x33, 0x44, 0x55, 0x66, 0x77, 0x88, 0x99, 0xAA, 0xBB, 0xCC, 0xDD, 0xEE, 0xFF, 0x92, 0x49, 0x24,
        0x6D, 0xB6, 0xDB, RANDOM, RANDOM, RANDOM, RANDOM };
    const int *table = NULL;
    int n = 0;
    switch (method) {
    case FAST: passes[0] = DATA; return 1;
    case GOST: table = gost; n = sizeof gost / sizeof *gost; break;
    case DO_D_E: table = dod_e; n = sizeof dod_e / sizeof *dod_e; break;
    case BRUCE_SCHNEIDER: table = schneier; n = sizeof schneier / sizeof *schneier; break;
    case VSITR: table = vsitr; n = sizeof vsitr / sizeof *vsitr; break;
    case DO_D_ECE: table = dod_ece; n = sizeof dod_ece / sizeof *dod_ece; break;
    case PETER_GUTMANN: table = gutmann; n = sizeof gutmann / sizeof *gutmann; break;
    default:
        for (n = 0; n < rewrite && n < 38; n++) passes[n] = DATA;
        passes[n++] = FINAL_DATA;
        return n;
    }
    memcpy(passes, table, n * sizeof *table);
    return n;
}

static int overwrite(const char *path, const int *passes, int pass_count)
{
    static unsigned char buffer[65536];
    FILE *f = fopen(path, "r+b");
    if (!f) return 0;
    fseek(f, 0, SEEK_END);
    long size = ftell(f);
    uint32_t seed = (uint32_t)time(NULL) ^ (uint32_t)size;
    for (int p = 0; p < pass_count && !stop_requested; p++) {
        int value = passes[p] == DATA ? data_byte : passes[p] == FINAL_DATA ? final_byte : passes[p];
        rewind(f);
        for (long done = 0; done < size;) {
            size_t chunk = size - done < (long)sizeof buffer ? (size_t)(size - done) : sizeof buffer;
            if (value == RANDOM)
                for (size_t i = 0; i < chunk; i++) { seed ^= seed << 13; seed ^= seed >> 17; seed ^= seed << 5; buffer[i] = (unsigned char)seed; }
            else
                memset(buffer, value, chunk);
            if (fwrite(buffer, 1, chunk, f) != chunk) { fclose(f); return 0; }
            done += (long)chunk;
        }
        if (fflush(f) != 0 || fsync(fileno(f)) != 0) { fclose(f); return 0; }
    }
    return fclose(f) == 0;
}

static void *shred(void *arg)
{
    struct run *run = arg;
    for (size_t i = 0; i < run->count && !stop_requested; i++) {
        char *path = to_utf8(run->files[i]);
        if (path && overwrite(path, run->passes, run->pass_count) && !stop_requested && remove(path) == 0)
            if (!run->deleted(run->files[i])) stop_requested = 1;
        free(path);
        if (!stop_requested && !run->progress((int32_t)((i + 1) * 100 / run->count))) stop_requested = 1;
    }
    run->progress(-1);
    free_list(run->files, run->count);
    free(run);
    return NULL;
}

void AddFile(const uint16_t *path)
{
    pthread_mutex_lock(&lock);
    if (count == capacity) {
        size_t grown = capacity ? capacity * 2 : 16;
        uint16_t **list = realloc(files, grown * sizeof *files);
        if (!list) { pthread_mutex_unlock(&lock); return; }
        files = list;
        capacity = grown;
    }
    if ((files[count] = wdup(path)) != NULL) count++;
    pthread_mutex_unlock(&lock);
}

void ClearList(void)
{
    pthread_mutex_lock(&lock);
    free_list(files, count);
    files = NULL;
    count = capacity = 0;
    pthread_mutex_unlock(&lock);
}

void SetMethod(int32_t algorithm, uint8_t data, uint8_t final_data, uint16_t rewrites)
{
    pthread_mutex_lock(&lock);
    method = algorithm;
    data_byte = data;
    final_byte = final_data;
    rewrite = rewrites;
    pthread_mutex_unlock(&lock);
}

/* Hands a copy of the queue to a new run, after waiting for the end of the one before. */
BOOL StartShredderFiles(DeleteFileCallback deleted, UpdateProgressCallback progress)
{
    BOOL started = 0;
    pthread_mutex_lock(&lock);
    if (running) pthread_join(worker, NULL);
    struct run *run = calloc(1, sizeof *run);
    if (run) {
        run->files = malloc((count ? count : 1) * sizeof *run->files);
        for (size_t i = 0; run->files && i < count; i++)
            if ((run->files[run->count] = wdup(files[i])) != NULL) run->count++;
        run->pass_count = make_passes(run->passes);
        run->deleted = deleted;
        run->progress = progress;
        stop_requested = 0;
        if (run->files && pthread_create(&worker, NULL, shred, run) == 0)
            started = running = 1;
        else { free_list(run->files, run->count); free(run); }
    }
    pthread_mutex_unlock(&lock);
    return started;
}

/* Stops the run and waits for its end, so that no callback comes after this returns. */
BOOL StopShredderFiles(void)
{
    pthread_mutex_lock(&lock);
    stop_requested = 1;
    if (running && !pthread_equal(worker, pthread_self())) {
        pthread_join(worker, NULL);
        running = 0;
    }
    pthread_mutex_unlock(&lock);
    return 1;
}
