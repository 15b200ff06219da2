namespace Altatia.Model
{
    public enum ResumeMode { Never, AudiobooksOnly, Always }
}
