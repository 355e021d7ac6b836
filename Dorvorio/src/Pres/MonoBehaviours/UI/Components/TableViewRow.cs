/*
 * Base row for AbstractTableViewLayout: InitBase runs once per created cell, Init runs on each
 * reuse, and SetTheme restyles the row.
 */
using Dorvorio.Pres.Theme;
using Tacticsoft;

namespace Dorvorio.Pres.MonoBehaviours.UI.Components
{
	public abstract class TableViewRow<TItem> : TableViewCell
	{
		public abstract void Init(TItem data);
		public abstract void SetTheme(IUiStyle style);
		public virtual void InitBase() { }
	}
}
