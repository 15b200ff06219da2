/*
 * Filters songs by category. A mapper yields each song's categories, which are kept alphabetically
 * sorted and mapped to their songs. A scrollable list shows a wildcard row on top followed by one
 * row per category. Update rebuilds the mapping and drops rows for categories that vanished, and
 * the first Layout call creates the panel. Result yields the songs of the selected category, or
 * all songs while the wildcard row is selected.
 */
using Altatia.Commons.Collections;
using Altatia.Frontend.Util;
using Altatia.GUI;
using Altatia.Model;
using System;
using System.Collections.Generic;

namespace Altatia.Frontend.Composites {
	internal sealed class CategorySelectionList {			
					
		/// <summary>
		/// Sorted with the alphabetical text comparer, which sets the row order; the set also
		/// merges duplicate category names.
		/// </summary>
		private readonly ISet<string> sortedCategories;
		private readonly IMultiValueDictionary<string, Song> mappedSongs;
		private readonly string wildcardName;
		private readonly Func<Song, IEnumerable<string>> mapper;
		
		private IEnumerable<Song> allSongs;
		private IScrollPanel panel;
		private CategoryRow wildcardControl;
		private IDictionary<string, CategoryRow> controls;
		private string selectedCategory;
		private CategoryRow selectedControl;

		internal CategorySelectionList(string wildcardName, Func<Song, IEnumerable<string>> mapper) {
			this.sortedCategories = new SortedSet<string>(Comparers.AlphabeticalTexts);
			this.mappedSongs = new HashMultiValueDictionary<string, Song>();
			this.wildcardName = wildcardName;
			this.mapper = mapper;
		}
		
		internal event Action SelectionChanged;
		
		/// <summary>
		/// A null selectedCategory means the wildcard row is selected.
		/// </summary>
		internal IEnumerable<Song> Result {
			get {
				if (selectedCategory != null) {
					return mappedSongs[selectedCategory];
				} else {
					return allSongs;
				}
			}
		}
		
		internal void Update(IEnumerable<Song> songs) {	
			allSongs = songs;
			sortedCategories.Clear();
			mappedSongs.Clear();
			foreach (var song in songs) {
				// A song mapped to several categories is inserted under each of them.
				foreach (var category in mapper(song)) {
					sortedCategories.Add(category);
					mappedSongs.Insert(category, song);
				}
			}
			// Row controls exist only after the first Layout, so before that only the data is
			// rebuilt.
			if (panel != null) {
				foreach (var category in new List<string>(controls.Keys)) {
					if (!sortedCategories.Contains(category)) {
						controls[category].Dispose();
						controls.Remove(category);
					}
				}
				// If the selected category no longer has songs, the selection falls back to the
				// wildcard row, which raises SelectionChanged.
				if (selectedControl != null && selectedCategory != null && !mappedSongs.Contains(selectedCategory)) {
					Select(wildcardControl, null);
				}
			}
		}
		
		internal void Layout(IContainer parent, int x, int y, int width, int height) {
			CreateIfNotExistent(parent);
			panel.Left = x;
			panel.Top = y;
			panel.Width = width;
			panel.Height = height;
			// Reserves one 28 pixel row per category plus the wildcard row, so 5 categories give
			// 168.
			panel.ContentHeight = (sortedCategories.Count + 1) * 14 * 2;
			LayoutControls();
		}
		
		internal void Dispose() {
			if (panel != null) {
				panel.Dispose();
				panel = null;
				wildcardControl = null;
				controls = null;
				selectedControl = null;
			}
		}
		
		private void CreateIfNotExistent(IContainer parent) {
			if (panel == null) {
				panel = parent.CreateScrollPanel();
				panel.Scrolled += LayoutControls;
				
				wildcardControl = new CategoryRow(panel, wildcardName, true);
				wildcardControl.Clicked += delegate {
					Select(wildcardControl, null);
				};
				
				controls = new Dictionary<string, CategoryRow>();

				// Selecting the wildcard row right away means a new list starts with the
				// unfiltered result.
				Select(wildcardControl, null);
			}
		}
		
		/// <summary>
		/// Rows are created lazily, only once they overlap the visible range. With scroll position
		/// 100 and height 200, rows whose top lies between 72 and 300 are laid out. A row created
		/// earlier keeps its control until its category disappears. Backgrounds alternate by row
		/// position.
		/// </summary>
		private void LayoutControls() {
			wildcardControl.UpdateBackground(0xefefefff);
			wildcardControl.Layout(0, 0, panel.ContentWidth, 28);
			var y = 28;
			var odd = false;
			foreach (var category in sortedCategories) {
				CategoryRow control;
				controls.TryGetValue(category, out control);
				if (panel.ScrollPosition <= y + 28 && panel.ScrollPosition + panel.Height >= y) {
					if (control == null) {
						control = new CategoryRow(panel, category, false);
						control.Clicked += delegate { Select(control, category); };
						controls.Add(category, control);
					}
					control.UpdateBackground(odd ? 0xefefefff : 0xffffffff);
					control.Layout(0, y, panel.ContentWidth, 28);
				}
				y += 28;
				odd = !odd;
			}
		}
		
		/// <summary>
		/// Selecting the control that is already selected does nothing and raises no event.
		/// </summary>
		private void Select(CategoryRow control, string category) {
			if (selectedControl != control) {
				if (selectedControl != null) {
					selectedControl.IsSelected = false;
				}
				control.IsSelected = true;
				selectedCategory = category;
				selectedControl = control;
				if (SelectionChanged != null) {
					SelectionChanged();
				}
			}
		}
	
	}
}
