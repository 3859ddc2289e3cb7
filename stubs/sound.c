/* Stand-in for the phone's sound API (aygshell.dll / coredll.dll), so the
 * game's Sound class runs on Linux under Mono.  Built as libaygshell.so and
 * libcoredll.so.  Nothing is played: each call is reported on stderr.
 * Only the five functions Sound.cs actually calls are provided. */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define ERR_FILE_NOT_FOUND 0x80070002u
#define ERR_INVALID_HANDLE 0x80070006u

static int playing;
static unsigned last_volume;
static int volume_set;

unsigned SndOpen(const char *path, void **handle)
{
    FILE *f;

    if (handle == NULL)
        return ERR_INVALID_HANDLE;
    *handle = NULL;
    if (path == NULL || (f = fopen(path, "rb")) == NULL)
        return ERR_FILE_NOT_FOUND;
    fclose(f);
    *handle = strdup(path);
    return *handle ? 0 : ERR_FILE_NOT_FOUND;
}

unsigned SndPlayAsync(void *handle, unsigned flags)
{
    (void)flags;
    if (handle == NULL)
        return ERR_INVALID_HANDLE;
    fprintf(stderr, "sound: play %s\n", (const char *)handle);
    fflush(stderr);
    playing = 1;
    return 0;
}

/* Frees the handle; the (imaginary) playback continues. */
unsigned SndClose(void *handle)
{
    if (handle == NULL)
        return ERR_INVALID_HANDLE;
    free(handle);
    return 0;
}

unsigned SndStop(int scope, void *handle)
{
    (void)scope;
    (void)handle;
    if (playing) {
        fprintf(stderr, "sound: stop\n");
        fflush(stderr);
        playing = 0;
    }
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
