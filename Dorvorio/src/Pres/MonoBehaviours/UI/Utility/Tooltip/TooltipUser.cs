/*
 * Acts as the handle returned by Tooltip.SetTooltip; Kill removes this exact handle from the
 * tooltip list.
 */
namespace Dorvorio.Pres.MonoBehaviours.UI.Utility.Tooltip
{
	
	public class TooltipUser
	{
		public readonly TooltipState State;

		public TooltipUser(TooltipState state)
		{
			State = state;
		}

		public void Kill()
		{
			Tooltip.KillState(this);
		}
	}
}
