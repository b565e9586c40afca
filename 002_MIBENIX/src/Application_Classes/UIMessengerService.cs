namespace MIBENIX.Application_Classes
{
	public static class UIMessengerService
	{
        #region Variables & Events

        public delegate void UIMessengerEventHandler(object o, UIMessengerEventArgs e);

		private static UIMessengerEventHandler et;

		public static event UIMessengerEventHandler MessagePosted
		{
			// Adds the handler with a compare-and-swap loop, so concurrent subscribers cannot
			// overwrite each other's additions; the loop retries until no other thread changed the
			// list in between.
			add
			{	
				UIMessengerEventHandler handler2;
				UIMessengerEventHandler handler = et;
				do
				{
					handler2 = handler;
					UIMessengerEventHandler a = (UIMessengerEventHandler) System.Delegate.Combine(handler2, value);
					handler = System.Threading.Interlocked.CompareExchange<UIMessengerEventHandler>(ref et, a, handler2);
				}
				while (handler != handler2);
			}
			// Same lock-free retry as add; removing a handler that was never added leaves the list
			// unchanged.
			remove
			{
				UIMessengerEventHandler handler2;
				UIMessengerEventHandler handler = et;
				do
				{
					handler2 = handler;
					UIMessengerEventHandler a = (UIMessengerEventHandler) System.Delegate.Remove(handler2, value);
					handler = System.Threading.Interlocked.CompareExchange<UIMessengerEventHandler>(ref et, a, handler2);
				}
				while (handler != handler2);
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

        /// <summary>
        /// Does nothing when no listener is subscribed.
        /// </summary>
        public static void PostState(string recipient, string subject, string message, object attachment = null)
        {
            // Copies the handler list to a local first so an unsubscribe on another thread cannot
            // null it between the check and the call.
            UIMessengerEventHandler eventHandler = et;
            if (eventHandler != null)
            {
                // The sender is always null; listeners must use Recipient and Subject to decide
                // whether a message is theirs.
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
