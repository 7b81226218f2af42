/*
 * Base for toolbox detail view models: OnBackToToolBoxView raises BackEvent and
 * ResetItemNameAndDescription raises NoticeLangUpdateEvent, each only when the event has
 * subscribers.
 */
namespace PhoneCleanView.ViewModel.Control.ToolsBoxDetail
{
	public class ToolboxVMBase : ViewModelBase
	{
		public delegate void BackHandler();

		public delegate void NoticeLangUpdateHandler();

		public event BackHandler BackEvent;

		public event NoticeLangUpdateHandler NoticeLangUpdateEvent;

		public void OnBackToToolBoxView()
		{
			if (this.BackEvent != null)
			{
				this.BackEvent();
			}
		}

		public void ResetItemNameAndDescription()
		{
			if (this.NoticeLangUpdateEvent != null)
			{
				this.NoticeLangUpdateEvent();
			}
		}
	}
}
