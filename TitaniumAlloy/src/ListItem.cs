namespace TitaniumAlloy
{
	using System;
	using System.Collections.Generic;

	/// <summary>
	/// List item.
	/// </summary>
	internal class ListItem
	{
		/// <summary>
		/// Index.
		/// </summary>
		protected int index;
		/// <summary>
		/// Name.
		/// </summary>
		protected string name;

		/// <summary>
		/// Create a list item.
		/// </summary>
		/// <param name="name">Name.</param>
		/// <param name="index">Index.</param>
		public ListItem(string name, int index)
		{
			this.index = index;
			this.name = name;
		}

		/// <summary>
		/// Index.
		/// </summary>
		public int Index
		{
			get
			{
				return index;
			}
			// Index can be reassigned after construction; Name is fixed by the constructor and has
			// no setter.
			set
			{
				index = value;
			}
		}

		/// <summary>
		/// Name.
		/// </summary>
		public string Name
		{
			get
			{
				return name;
			}
		}
	
	}
}
