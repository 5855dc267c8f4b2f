/*
 * One drawer entry: its label, icon file and the page type it opens.
 */
using System;

namespace MultiEventsApp
{
	public class BQMenuItem
	{
		public string Title { get; set; }

		public String Icon { get; set; }

		public Type TargetType { get; set; }


	}
}
