/*
 * Describes one table column: a fixed title and width, plus callbacks that give each row's text
 * and boldness from its row index.
 */
using System;

namespace Altatia.Frontend.Composites {
	public sealed class TableColumn {
	
		private readonly string title;
		private readonly int width;
		private readonly Func<int, string> content;
		private readonly Func<int, bool> bold;
		
		public TableColumn(string title, int width, Func<int, string> content, Func<int, bool> bold) {
			this.title = title;
			this.width = width;
			this.content = content;
			this.bold = bold;
		}
		
		public string Title {
			get { return title; }
		}
		
		public int Width {
			get { return width; }
		}
			
		/// <summary>
		/// Each call runs the supplied callback again, and nothing is cached.
		/// </summary>
		public bool IsBold(int row) {
			return bold(row);
		}
		
		public string GetContent(int row) {
			return content(row);
		}
		
	}
}
