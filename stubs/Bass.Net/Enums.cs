// Stand-in for the BASS audio library (Un4seen.Bass), which no registry serves here: it makes no sound.
// Only the values that Altatia's BassPlayer uses.
using System;

namespace Un4seen.Bass
{
    /// <summary>Options of <see cref="Bass.BASS_SetConfig(BASSConfig, int)"/>.</summary>
    public enum BASSConfig
    {
        BASS_CONFIG_BUFFER,
        BASS_CONFIG_DEV_DEFAULT
    }

    /// <summary>Flags of <see cref="Bass.BASS_Init"/>.</summary>
    [Flags]
    public enum BASSInit
    {
        BASS_DEVICE_DEFAULT = 0
    }

    /// <summary>Flags of <see cref="Bass.BASS_StreamCreateFile"/>.</summary>
    [Flags]
    public enum BASSFlag
    {
        BASS_DEFAULT = 0
    }

    /// <summary>Attributes of a channel.</summary>
    public enum BASSAttribute
    {
        BASS_ATTRIB_VOL
    }

    /// <summary>Kinds of sync.</summary>
    public enum BASSSync
    {
        BASS_SYNC_END
    }

    /// <summary>State of a channel.</summary>
    public enum BASSActive
    {
        BASS_ACTIVE_STOPPED,
        BASS_ACTIVE_PLAYING,
        BASS_ACTIVE_PAUSED
    }

    /// <summary>Called when a sync of a channel is reached.</summary>
    public delegate void SYNCPROC(int handle, int channel, int data, IntPtr user);
}
