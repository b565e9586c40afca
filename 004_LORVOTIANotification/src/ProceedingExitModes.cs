/*
 * Defines two exit modes; Constructive is the default, zero.
 */
namespace LORVOTIA.Notification
{
	public enum ProceedingExitModes
	{
		Constructive,
		Destructive,
	}
}
