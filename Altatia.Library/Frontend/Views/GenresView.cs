/*
 * Lists the genres of albums and songs as categories for the shared category view, and only logs
 * which genre is selected.
 */
using System.Collections.Generic;

using Altatia.Logging;
using Altatia.Model;

namespace Altatia.Frontend.Views
{
	internal sealed class GenresView : AbstractCategoryView
	{
		internal GenresView(Application application) : base(application)
		{
			Logger.Info("Open genres view");
		}

		/// <inheritdoc/>
		protected override ICollection<string> GetCategories(Album album)
		{
			return album.Genres;
		}

		/// <inheritdoc/>
		protected override ICollection<string> GetCategories(Song song)
		{
			return song.Genres;
		}

		/// <inheritdoc/>
		protected override void Selected(string category)
		{
			Logger.Info("Selected genre \"{}\"", category);
		}
	}
}
