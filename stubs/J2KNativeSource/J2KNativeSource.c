/*
 * Stand-in for the J2K native media source (J2KNativeSource.dll) that the Player's
 * NativeMediaReader calls. The real library decodes JPEG 2000 MXF files and is not rebuilt: this one
 * plays a 16-bit PCM WAV file as a clip of 25 frames a second with black 720 x 576 4:2:2 pictures,
 * each frame carrying the samples of its 1/25 s (the last one padded with silence). Only the entry
 * points the reader calls are here; the header layout is the one Native.Structs.NativeMediaHeader
 * declares.
 */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define FPS 25
#define WIDTH 720
#define HEIGHT 576

typedef struct { uint32_t Channels, SamplesPerSecond, RateNumerator, RateDenominator; } audio_params;
typedef struct { uint32_t width, height; } video_params;

typedef struct {
    double Position; uint32_t Width, Height; uint64_t Size; int32_t Interlaced; uint32_t Flags;
    uint32_t Channels[16]; uint32_t Stride, Format; uint64_t Offset; uint32_t Reserved;
    audio_params m_fpa; video_params m_fpv; char m_fpv_codec[32]; int64_t m_frames; int32_t m_fo;
    int32_t m_audio_idx; char m_codec_name[32];
} header_t;

typedef struct {
    int16_t *samples;        /* interleaved, frames * per_frame * channels */
    uint32_t channels, rate, per_frame;
    int64_t frames, position, shown;
    uint8_t *picture;
} source_t;

enum { READ_VIDEO, READ_AUDIO };

static uint32_t u32(const uint8_t *p) { return p[0] | p[1] << 8 | p[2] << 16 | (uint32_t)p[3] << 24; }

/* The path comes as UTF-16; it is opened as UTF-8. */
static FILE *open_utf16(const uint16_t *path)
{
    char name[4096];
    size_t n = 0;
    for (; *path && n + 4 < sizeof name; path++) {
        uint32_t c = *path;
        if (c < 0x80) name[n++] = (char)c;
        else if (c < 0x800) { name[n++] = 0xC0 | c >> 6; name[n++] = 0x80 | (c & 0x3F); }
        else { name[n++] = 0xE0 | c >> 12; name[n++] = 0x80 | (c >> 6 & 0x3F); name[n++] = 0x80 | (c & 0x3F); }
    }
    name[n] = 0;
    return fopen(name, "rb");
}

void *CreateSource(const uint16_t *path, int useEmbeddedGamma)
{
    FILE *f = open_utf16(path);
    if (!f) return NULL;
    uint8_t head[12], chunk[8], fmt[16];
    uint32_t channels = 0, rate = 0, bits = 0, format = 0;
    source_t *s = NULL;
    if (fread(head, 1, 12, f) != 12 || memcmp(head, "RIFF", 4) || memcmp(head + 8, "WAVE", 4)) goto done;
    while (fread(chunk, 1, 8, f) == 8) {
        uint32_t size = u32(chunk + 4);
        if (!memcmp(chunk, "fmt ", 4) && size >= 16) {
            if (fread(fmt, 1, 16, f) != 16) goto done;
            format = fmt[0] | fmt[1] << 8; channels = fmt[2] | fmt[3] << 8; rate = u32(fmt + 4); bits = fmt[14] | fmt[15] << 8;
            fseek(f, (size - 16) + (size & 1), SEEK_CUR);
        } else if (!memcmp(chunk, "data", 4)) {
            if (format != 1 || bits != 16 || channels == 0 || rate < FPS) goto done;
            s = calloc(1, sizeof *s);
            s->channels = channels; s->rate = rate; s->per_frame = rate / FPS;
            uint64_t count = size / 2 / channels;
            s->frames = (count + s->per_frame - 1) / s->per_frame;
            s->samples = calloc((size_t)s->frames * s->per_frame * channels, 2);
            size_t got = fread(s->samples, 2, (size_t)count * channels, f);
            (void)got;
            s->picture = malloc(WIDTH * HEIGHT * 2);
            for (int i = 0; i < WIDTH * HEIGHT * 2; i += 2) { s->picture[i] = 0x80; s->picture[i + 1] = 0x10; }
            break;
        } else fseek(f, size + (size & 1), SEEK_CUR);
    }
done:
    fclose(f);
    return s;
}

void ReleaseSource(source_t *s)
{
    if (!s) return;
    free(s->samples); free(s->picture); free(s);
}

int Seek(source_t *s, uint64_t frame)
{
    if (!s || frame >= (uint64_t)s->frames) return 0;
    s->position = (int64_t)frame;
    return 1;
}

int GetMetadata(source_t *s, header_t *h)
{
    if (!s) return 0;
    memset(h, 0, sizeof *h);
    h->Width = WIDTH; h->Height = HEIGHT; h->Stride = WIDTH * 2;
    h->m_fpa.Channels = s->channels; h->m_fpa.SamplesPerSecond = s->rate;
    h->m_fpa.RateNumerator = FPS; h->m_fpa.RateDenominator = 1;
    h->m_fpv.width = WIDTH; h->m_fpv.height = HEIGHT;
    strcpy(h->m_fpv_codec, "black");
    strcpy(h->m_codec_name, "PCM");
    h->m_frames = s->frames;
    return 1;
}

/* Hands out the frame at the position, then moves on to the next one. */
void GetAV(source_t *s, void **audio, void **video)
{
    *audio = *video = NULL;
    if (!s || s->position >= s->frames) return;
    s->shown = s->position++;
    *audio = *video = s;
}

void ReleaseAV(source_t *s, void *video)
{
}

void *GetVideoBuffer(source_t *s, uint64_t *timestamp, uint64_t *position, int *status)
{
    *timestamp = (uint64_t)s->shown * 10000000 / FPS;
    *position = (uint64_t)s->shown;
    *status = READ_VIDEO;
    return s->picture;
}

void *GetAudioBuffer(source_t *s, uint64_t *timestamp, uint64_t *position, int *status, uint64_t *size, uint32_t *channelFieldSize)
{
    *timestamp = (uint64_t)s->shown * 10000000 / FPS;
    *position = (uint64_t)s->shown;
    *status = READ_AUDIO;
    *size = (uint64_t)s->per_frame * s->channels * 2;
    *channelFieldSize = s->per_frame * 2;
    return s->samples + (size_t)s->shown * s->per_frame * s->channels;
}
