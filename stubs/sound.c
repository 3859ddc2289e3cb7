/* Stand-in for the phone's sound API (aygshell.dll / coredll.dll), so the
 * game's Sound class runs on Linux under Mono.  Built as libaygshell.so and
 * libcoredll.so.  Nothing is played: each call is reported on stderr.
 * Only the five functions Sound.cs actually calls are provided. */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define ERR_FILE_NOT_FOUND 0x80070002u
#define ERR_INVALID_HANDLE 0x80070006u

/* An open sound: the handle SndOpen gives out, until SndClose. */
struct sound {
    struct sound *next;
    char path[];
};

static struct sound *opened;
static struct sound *playing;
static unsigned last_volume;
static int volume_set;

static struct sound **find(void *handle)
{
    struct sound **p;

    for (p = &opened; *p != NULL; p = &(*p)->next)
        if (*p == handle)
            return p;
    return NULL;
}

static void stop(void)
{
    if (playing) {
        fprintf(stderr, "sound: stop\n");
        fflush(stderr);
        playing = NULL;
    }
}

unsigned SndOpen(const char *path, void **handle)
{
    FILE *f;
    struct sound *s;

    if (handle == NULL)
        return ERR_INVALID_HANDLE;
    *handle = NULL;
    if (path == NULL || (f = fopen(path, "rb")) == NULL)
        return ERR_FILE_NOT_FOUND;
    fclose(f);
    if ((s = malloc(sizeof *s + strlen(path) + 1)) == NULL)
        return ERR_FILE_NOT_FOUND;
    strcpy(s->path, path);
    s->next = opened;
    opened = s;
    *handle = s;
    return 0;
}

unsigned SndPlayAsync(void *handle, unsigned flags)
{
    (void)flags;
    if (find(handle) == NULL)
        return ERR_INVALID_HANDLE;
    fprintf(stderr, "sound: play %s\n", ((struct sound *)handle)->path);
    fflush(stderr);
    playing = handle;
    return 0;
}

/* Frees the handle; its sound, if still playing, ends with it. */
unsigned SndClose(void *handle)
{
    struct sound **p;
    struct sound *s;

    if ((p = find(handle)) == NULL)
        return ERR_INVALID_HANDLE;
    s = *p;
    *p = s->next;
    if (playing == s)
        stop();
    free(s);
    return 0;
}

unsigned SndStop(int scope, void *handle)
{
    (void)scope;
    (void)handle;
    stop();
    return 0;
}

int waveOutSetVolume(void *device, unsigned volume)
{
    (void)device;
    if (!volume_set || volume != last_volume) {
        fprintf(stderr, "sound: volume %u\n", volume);
        fflush(stderr);
        last_volume = volume;
        volume_set = 1;
    }
    return 0;
}
