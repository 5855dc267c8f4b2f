using System.Collections.ObjectModel;
using System.Linq;

namespace MultiEventsApp
{

    /// <summary>
    /// Items of type T under a group key of type S, made from one group of a LINQ GroupBy.
    /// </summary>
    public class ObservableGroupCollection<S, T> : ObservableCollection<T>
	{
		readonly S _key;

		public ObservableGroupCollection(IGrouping<S, T> group) : base(group)
		{
			_key = group.Key;
		}

		public S Key
		{
			get { return _key; }
		}

	}
}
