/*
 * Operation that sends a controller the time and the check flag given at construction, then
 * returns a status text.
 */
using PelmeRia.Manager;

namespace PelmeRia.Base;

public class FentevoOperationSetTime : FentevoOperationBase
{
	DateTime Now;
	bool CheckLastSetTime;

	public FentevoOperationSetTime(DateTime now, bool checkLastSetTime)
	{
		Now = now;
		CheckLastSetTime = checkLastSetTime;
	}

	public override object Do(IFentevoController controller)
	{
		controller.SetTime(Now, CheckLastSetTime);
		return "Time sent!";
	}
}
