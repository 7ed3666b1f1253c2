namespace NAudio.Telvotec.Dsp
{
    /// <summary>
    /// The sixteen DTMF keys, keypad row by row (row tones 697/770/852/941 Hz, column tones 1209/1336/1477/1633 Hz):
    /// the value is row * 4 + column.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public enum DtmfKeys
    {
        Key1, Key2, Key3, KeyA,
        Key4, Key5, Key6, KeyB,
        Key7, Key8, Key9, KeyC,
        KeyStar, Key0, KeyPound, KeyD
    }
}
