/* Stand-in for the Windows audio compression manager msacm32.dll, which NAudio's
   WaveFormatConversionStream (through its AcmStream) calls to change a PCM file's format. Mono
   has no msacm32; built as libMsacm32.so beside the program (the project's build does it), it
   does the work of the manager's built-in PCM converter for the calls NAudio makes: a stream
   from one PCM format to another (8 or 16 bits, 1 or 2 channels, any sample rate) is opened,
   sized and converted: the rate by linear interpolation between source frames, carried across
   calls; two channels to one by their mean, one to two by copying; 8 bits to 16 and back by
   scaling. Any other format (a compressed one) cannot be opened (ACMERR_NOTPOSSIBLE), as on a
   machine with no codec for it. */
#include <stdint.h>
#include <stdlib.h>

#define MMSYSERR_NOERROR 0
#define MMSYSERR_INVALHANDLE 5
#define MMSYSERR_INVALPARAM 11
#define ACMERR_NOTPOSSIBLE 512
#define WAVE_FORMAT_PCM 1
#define ACM_STREAMSIZEF_DESTINATION 1
#define ACM_STREAMCONVERTF_START 0x10
#define ACMSTREAMHEADER_STATUSF_DONE 0x00010000
#define ACMSTREAMHEADER_STATUSF_PREPARED 0x00020000

typedef struct {
    uint16_t wFormatTag, nChannels;
    uint32_t nSamplesPerSec, nAvgBytesPerSec;
    uint16_t nBlockAlign, wBitsPerSample, cbSize;
} WAVEFORMATEX;

typedef struct {
    uint32_t cbStruct, fdwStatus;
    uintptr_t dwUser;
    uint8_t *pbSrc;
    uint32_t cbSrcLength, cbSrcLengthUsed;
    uintptr_t dwSrcUser;
    uint8_t *pbDst;
    uint32_t cbDstLength, cbDstLengthUsed;
    uintptr_t dwDstUser;
} ACMSTREAMHEADER;

typedef struct {
    WAVEFORMATEX src, dst;
    int64_t framesIn;   /* source frames taken so far */
    int64_t framesOut;  /* frames written so far */
    int last[2];        /* the last source frame taken, on the 16-bit scale */
} STREAM;

static int isPcm(const WAVEFORMATEX *f)
{
    return f->wFormatTag == WAVE_FORMAT_PCM && (f->wBitsPerSample == 8 || f->wBitsPerSample == 16) &&
           (f->nChannels == 1 || f->nChannels == 2) && f->nSamplesPerSec > 0 &&
           f->nBlockAlign == f->nChannels * f->wBitsPerSample / 8;
}

static void readFrame(const WAVEFORMATEX *f, const uint8_t *p, int v[2])
{
    for (int c = 0; c < f->nChannels; c++) {
        v[c] = f->wBitsPerSample == 8 ? (p[c] - 128) * 256 : (int16_t)(p[2 * c] | p[2 * c + 1] << 8);
    }
    if (f->nChannels == 1) {
        v[1] = v[0];
    }
}

static void writeFrame(const WAVEFORMATEX *f, uint8_t *p, const int v[2])
{
    for (int c = 0; c < f->nChannels; c++) {
        int s = f->nChannels == 1 ? (v[0] + v[1]) / 2 : v[c];
        if (f->wBitsPerSample == 8) {
            p[c] = (uint8_t)((s >> 8) + 128);
        } else {
            p[2 * c] = (uint8_t)(s & 0xFF);
            p[2 * c + 1] = (uint8_t)((s >> 8) & 0xFF);
        }
    }
}

uint32_t acmStreamOpen(STREAM **phas, void *had, const WAVEFORMATEX *pwfxSrc, const WAVEFORMATEX *pwfxDst,
                       void *pwfltr, uintptr_t dwCallback, uintptr_t dwInstance, uint32_t fdwOpen)
{
    if (phas == NULL || pwfxSrc == NULL || pwfxDst == NULL) {
        return MMSYSERR_INVALPARAM;
    }
    if (!isPcm(pwfxSrc) || !isPcm(pwfxDst) || pwfltr != NULL) {
        return ACMERR_NOTPOSSIBLE;
    }
    STREAM *s = calloc(1, sizeof(STREAM));
    s->src = *pwfxSrc;
    s->dst = *pwfxDst;
    *phas = s;
    return MMSYSERR_NOERROR;
}

uint32_t acmStreamClose(STREAM *has, uint32_t fdwClose)
{
    if (has == NULL) {
        return MMSYSERR_INVALHANDLE;
    }
    free(has);
    return MMSYSERR_NOERROR;
}

/* The most bytes one call can give for cbInput source bytes (a call may also use the frame kept
   from the call before), or the source bytes that give cbInput bytes. */
uint32_t acmStreamSize(STREAM *has, uint32_t cbInput, uint32_t *pdwOutputBytes, uint32_t fdwSize)
{
    if (has == NULL) {
        return MMSYSERR_INVALHANDLE;
    }
    int64_t srcRate = has->src.nSamplesPerSec, dstRate = has->dst.nSamplesPerSec;
    if (fdwSize & ACM_STREAMSIZEF_DESTINATION) {
        int64_t frames = cbInput / has->dst.nBlockAlign;
        *pdwOutputBytes = (uint32_t)((frames * srcRate + dstRate - 1) / dstRate * has->src.nBlockAlign);
    } else {
        int64_t frames = cbInput / has->src.nBlockAlign;
        *pdwOutputBytes = (uint32_t)(((frames + 1) * dstRate + srcRate - 1) / srcRate + 1) * has->dst.nBlockAlign;
    }
    return MMSYSERR_NOERROR;
}

uint32_t acmStreamPrepareHeader(STREAM *has, ACMSTREAMHEADER *pash, uint32_t fdwPrepare)
{
    if (has == NULL) {
        return MMSYSERR_INVALHANDLE;
    }
    if (pash == NULL || pash->pbSrc == NULL || pash->pbDst == NULL) {
        return MMSYSERR_INVALPARAM;
    }
    pash->fdwStatus = ACMSTREAMHEADER_STATUSF_PREPARED;
    return MMSYSERR_NOERROR;
}

uint32_t acmStreamUnprepareHeader(STREAM *has, ACMSTREAMHEADER *pash, uint32_t fdwUnprepare)
{
    if (has == NULL) {
        return MMSYSERR_INVALHANDLE;
    }
    if (pash == NULL) {
        return MMSYSERR_INVALPARAM;
    }
    pash->fdwStatus &= ~ACMSTREAMHEADER_STATUSF_PREPARED;
    return MMSYSERR_NOERROR;
}

/* Writes each output frame k, at source position k * srcRate / dstRate, while the source frames
   around that position are at hand; then takes the source frames up to the one the next output
   frame starts from, which is kept for the next call. */
uint32_t acmStreamConvert(STREAM *has, ACMSTREAMHEADER *pash, uint32_t fdwConvert)
{
    if (has == NULL) {
        return MMSYSERR_INVALHANDLE;
    }
    if (pash == NULL || !(pash->fdwStatus & ACMSTREAMHEADER_STATUSF_PREPARED)) {
        return MMSYSERR_INVALPARAM;
    }
    if (fdwConvert & ACM_STREAMCONVERTF_START) {
        has->framesIn = 0;
        has->framesOut = 0;
    }
    int64_t srcRate = has->src.nSamplesPerSec, dstRate = has->dst.nSamplesPerSec;
    int64_t n = pash->cbSrcLength / has->src.nBlockAlign;
    uint32_t used = 0;
    while (used + has->dst.nBlockAlign <= pash->cbDstLength) {
        int64_t i = has->framesOut * srcRate / dstRate, rem = has->framesOut * srcRate % dstRate;
        if (i + (rem != 0) >= has->framesIn + n) {
            break;
        }
        int a[2], b[2], v[2];
        if (i < has->framesIn) {
            a[0] = has->last[0];
            a[1] = has->last[1];
        } else {
            readFrame(&has->src, pash->pbSrc + (i - has->framesIn) * has->src.nBlockAlign, a);
        }
        b[0] = a[0];
        b[1] = a[1];
        if (rem != 0) {
            readFrame(&has->src, pash->pbSrc + (i + 1 - has->framesIn) * has->src.nBlockAlign, b);
        }
        for (int c = 0; c < 2; c++) {
            v[c] = (int)((a[c] * (dstRate - rem) + b[c] * rem) / dstRate);
        }
        writeFrame(&has->dst, pash->pbDst + used, v);
        used += has->dst.nBlockAlign;
        has->framesOut++;
    }
    int64_t taken = has->framesOut * srcRate / dstRate + 1 - has->framesIn;
    taken = taken < 0 ? 0 : taken > n ? n : taken;
    if (taken > 0) {
        readFrame(&has->src, pash->pbSrc + (taken - 1) * has->src.nBlockAlign, has->last);
        has->framesIn += taken;
    }
    pash->cbSrcLengthUsed = (uint32_t)(taken * has->src.nBlockAlign);
    pash->cbDstLengthUsed = used;
    pash->fdwStatus |= ACMSTREAMHEADER_STATUSF_DONE;
    return MMSYSERR_NOERROR;
}
