using Xunit;

namespace Altatia.Tests.Frontend
{
    /// <summary>
    /// The tests that read or set <see cref="Altatia.Frontend.Language"/>'s static texts and culture, or start the whole frontend:
    /// run one after another and alone.
    /// </summary>
    [CollectionDefinition("Language", DisableParallelization = true)]
    public class LanguageCollection
    {
    }
}
