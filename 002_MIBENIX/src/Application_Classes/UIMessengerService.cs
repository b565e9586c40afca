/*
 * Carries UI notifications from any caller to whoever subscribes to MessagePosted. PostState
 * bundles recipient, subject, message and an optional attachment into a UIMessengerEventArgs and
 * raises the event with a null sender. The add and remove accessors change the shared static
 * delegate without a lock.
 */
namespace MIBENIX.Application_Classes
{
	public static class UIMessengerService
	{
        #region Variables & Events

        public delegate void UIMessengerEventHandler(object o, UIMessengerEventArgs e);

		private static UIMessengerEventHandler _MessagePosted;

		public static event UIMessengerEventHandler MessagePosted
		{
			add
			{	
				UIMessengerEventHandler original;
				// Delegates are immutable, so Combine builds a new one. CompareExchange stores it
				// only if the field still holds original, and returns what it found; a mismatch
				// means another thread changed the list first, so the loop retries.
				UIMessengerEventHandler handler = _MessagePosted;
				do
				{
					original = handler;
					UIMessengerEventHandler combined = (UIMessengerEventHandler) System.Delegate.Combine(original, value);
					handler = System.Threading.Interlocked.CompareExchange<UIMessengerEventHandler>(ref _MessagePosted, combined, original);
				}
				while (handler != original);
			}
			remove
			{
				UIMessengerEventHandler original;
				UIMessengerEventHandler handler = _MessagePosted;
				do
				{
					original = handler;
					// Removal uses the same retry loop, so a concurrent add is not lost.
					UIMessengerEventHandler remaining = (UIMessengerEventHandler) System.Delegate.Remove(original, value);
					handler = System.Threading.Interlocked.CompareExchange<UIMessengerEventHandler>(ref _MessagePosted, remaining, original);
				}
				while (handler != original);
			}
		}

        #endregion

        #region Events Args

		public class UIMessengerEventArgs : System.EventArgs
		{
			public string Recipient { get; set; }
			public string Subject { get; set; }			
			public string Message { get; set; }
			public object Attachment { get; set; }
		}

        #endregion

        #region Methods

        public static void PostState(string recipient, string subject, string message, object attachment = null)
        {
            // The local copy keeps the null check and the call on one delegate, even if the last
            // handler is removed in between.
            UIMessengerEventHandler eventHandler = _MessagePosted;
            if (eventHandler != null)
            {
                eventHandler(null, new UIMessengerEventArgs { Recipient = recipient, Subject = subject, Message = message, Attachment = attachment });
            }
        }

        public static object RequestState(string From, string request)
        {
            return null;
        }
        #endregion
    }
}
