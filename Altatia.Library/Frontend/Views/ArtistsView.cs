/*
 * Files albums and songs under each of their artists, making the category view an artist browser,
 * and logs when the view opens and when an artist is selected.
 */
using System.Collections.Generic;
using Altatia.GUI;
using Altatia.Logging;
using Altatia.Model;

namespace Altatia.Frontend.Views
{
    internal sealed class ArtistsView : AbstractCategoryView
    {
        internal ArtistsView(Application application) : base(application)
        {
            Logger.Info("Open artists view");
        }

        protected override ICollection<string> GetCategories(Album album)
        {
            return album.Artists;
        }
        protected override ICollection<string> GetCategories(Song song)
        {
            return song.Artists;
        }

        protected override void Selected(string category)
        {
            Logger.Info("Selected artist \"{}\"", category);
        }
    }
}
