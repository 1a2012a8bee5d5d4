/*
 * Message direction and send-state enums with explicit values, send states in steps of ten.
 */
namespace ETModel
{
	public enum IMDirection
	{
		Send = 1,
		Receive = 2
	}

	public enum IMSentStates
	{
		Sending = 10,
		Failed = 20,
		Sent = 30,
		Received = 40,
		Read = 50,
		Destroyed = 60,
		Canceled = 70
	}
}
