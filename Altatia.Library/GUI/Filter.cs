/*
 * Immutable pairing of a name with an array of patterns, set once in the constructor and read back
 * through getters.
 */
namespace Altatia.GUI
{
	public struct Filter
	{

		private readonly string[] patterns;


		/// <summary>
		/// The params array is kept as given. A default Filter, made without this constructor, has
		/// a null name and null patterns.
		/// </summary>
		public Filter(string name, params string[] patterns)
		{
			this.name = name;
			this.patterns = patterns;
		}


		private readonly string name;

		public string Name
		{
			get { return name; }
		}

		public string[] Patterns
		{
			get { return patterns; }
		}

	}

}
