using System;

namespace Altatia.Player
{
    /// <summary>
    /// Spielt Audiodateien ab.
    /// </summary>
    public interface IPlayer
    {
        /// <summary>
        /// Wird während der Wiedergabe und nach dem Setzen der Position ausgelöst.
        /// </summary>
        event Action<TimeSpan>? PositionChanged;

        /// <summary>
        /// Wird ausgelöst, wenn die geladene Datei zu Ende gespielt ist.
        /// </summary>
        event Action? Finished;

        /// <summary>
        /// Gibt den aktuellen Status des Players zurück.
        /// </summary>
        PlayerState State { get; }

        /// <summary>
        /// Lautstärke zwischen 0 und 1.
        /// </summary>
        float Volume { get; set; }

        /// <summary>
        /// Position in der geladenen Datei, <code>null</code> ohne geladene Datei.
        /// </summary>
        TimeSpan? Position { get; set; }

        /// <summary>
        /// Initialisiert den Player.
        /// </summary>
        void Init();

        /// <summary>
        /// Lädt eine Datei, ohne sie abzuspielen.
        /// </summary>
        /// <returns><code>false</code>, wenn die Datei nicht geladen werden kann.</returns>
        bool Load(string path);

        /// <summary>
        /// Spielt die geladene Datei ab.
        /// </summary>
        bool Play();

        /// <summary>
        /// Pausiert die Wiedergabe.
        /// </summary>
        bool Pause();

        /// <summary>
        /// Stoppt die Wiedergabe und gibt die geladene Datei frei.
        /// </summary>
        void Stop();

        /// <summary>
        /// Gibt alle Ressourcen des Players frei.
        /// </summary>
        void Shutdown();
    }
}
