using Xamarin.Forms;

namespace MultiEventsApp
    {
        // ImeActionType - defines what action to perform for the Return key on a soft keyboard
        // https://developer.android.com/reference/android/view/inputmethod/EditorInfo.html#IME_ACTION_DONE
        public enum ReturnKeyTypes
        {
            /// <summary>
            /// The returnType type is not defined.
            /// </summary>
            Default,
            /// <summary>
            /// The returnType key performs a Go operation.
            /// </summary>
            Go,
            /// <summary>
            /// The returnType key performs a Google search.
            /// </summary>
            Google,
            /// <summary>
            /// The returnType key performs a Join operation.
            /// </summary>
            Join,
            /// <summary>
            /// The returnType key performs a Next operation, taking the user to the next field that will accept text.
            /// </summary>
            Next,
            /// <summary>
            /// The returnType key performs a Route operation.
            /// </summary>
            Route,
            /// <summary>
            /// The returnType key performs a Search operation.
            /// </summary>
            Search,
            /// <summary>
            /// The returnType key performs a Send operation.
            /// </summary>
            Send,
            /// <summary>
            /// The returnType key performs a Yahoo search.
            /// </summary>
            Yahoo,
            /// <summary>
            /// The returnType key performs a Done operation.
            /// </summary>
            Done,
            /// <summary>
            /// The returnType key performs an EmergencyCall operation.
            /// </summary>
            EmergencyCall,
            /// <summary>
            /// The returnType key performs a Continue operation.
            /// </summary>
            Continue
        }
}
