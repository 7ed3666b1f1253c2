/* Stand-in for the sound card: the Windows multimedia library winmm.dll that NAudio's wave-in,
   wave-out and mixer classes call. Mono has no winmm; built as libwinmm.so beside the program
   (the test project's build does it), it answers as a machine with no sound card does: no
   devices; opening or asking about a device fails with MMSYSERR_BADDEVICEID, and a call on a
   device handle fails with MMSYSERR_INVALHANDLE. NAudio turns both into an MmException. */
#define MMSYSERR_BADDEVICEID 2
#define MMSYSERR_INVALHANDLE 5
#define NO_DEVICE(name) int name() { return MMSYSERR_BADDEVICEID; }
#define NO_HANDLE(name) int name() { return MMSYSERR_INVALHANDLE; }

int waveInGetNumDevs(void) { return 0; }
int waveOutGetNumDevs(void) { return 0; }
int mixerGetNumDevs(void) { return 0; }

NO_DEVICE(waveInGetDevCaps)
NO_DEVICE(waveOutGetDevCaps)
NO_DEVICE(mixerGetDevCaps)
NO_DEVICE(waveInOpen)
NO_DEVICE(waveOutOpen)
NO_DEVICE(mixerOpen)
NO_DEVICE(mixerGetID)
NO_DEVICE(mixerMessage)

NO_HANDLE(waveInAddBuffer)
NO_HANDLE(waveInClose)
NO_HANDLE(waveInGetPosition)
NO_HANDLE(waveInPrepareHeader)
NO_HANDLE(waveInReset)
NO_HANDLE(waveInStart)
NO_HANDLE(waveInStop)
NO_HANDLE(waveInUnprepareHeader)
NO_HANDLE(waveOutClose)
NO_HANDLE(waveOutGetPosition)
NO_HANDLE(waveOutGetVolume)
NO_HANDLE(waveOutPause)
NO_HANDLE(waveOutPrepareHeader)
NO_HANDLE(waveOutReset)
NO_HANDLE(waveOutRestart)
NO_HANDLE(waveOutSetVolume)
NO_HANDLE(waveOutUnprepareHeader)
NO_HANDLE(waveOutWrite)
NO_HANDLE(mixerClose)
NO_HANDLE(mixerGetLineInfo)
NO_HANDLE(mixerGetLineControls)
NO_HANDLE(mixerGetControlDetails)
NO_HANDLE(mixerSetControlDetails)
