using System.Collections.ObjectModel;

namespace MultiEventsApp
{

    /// <summary>
    /// Items of type T under a group key of type S; no constructor sets _key, so Key is always
    /// default(S).
    /// </summary>
    public class ObservableGroupCollection<S, T> : ObservableCollection<T>
	{
		readonly S _key;

		public S Key
		{
			get { return _key; }
		}

	}
}
