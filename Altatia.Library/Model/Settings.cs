/*
 * User settings whose defaults are half volume, no locale, always resuming, automatic updating on
 * and no update file. Every setter raises Changed, even when the new value equals the old one.
 */
using System;

namespace Altatia.Model
{
    public enum ResumeMode { Never, AudiobooksOnly, Always }

    public sealed class Settings
    {
        public event Action Changed;

        private float volume;
        private string locale;
        private ResumeMode resume;
        private bool autoUpdating;
        private UpdateFile update;

        public Settings()
        {
            this.volume = 0.5f;
            this.locale = null;
            this.resume = ResumeMode.Always;
            this.autoUpdating = true;
            this.update = null;
        }

        public float Volume
        {
            get { return volume; }
            set { this.volume = value; Changed?.Invoke(); }
        }

        public string Locale
        {
            get { return locale; }
            set { this.locale = value; Changed?.Invoke(); }
        }

        public ResumeMode Resume
        {
            get { return resume; }
            set { this.resume = value; Changed?.Invoke(); }
        }

        public bool AutoUpdating
        {
            get { return autoUpdating; }
            set { this.autoUpdating = value; Changed?.Invoke(); }
        }

        public UpdateFile Update
        {
            get { return update; }
            set { this.update = value; Changed?.Invoke(); }
        }
    }
}
