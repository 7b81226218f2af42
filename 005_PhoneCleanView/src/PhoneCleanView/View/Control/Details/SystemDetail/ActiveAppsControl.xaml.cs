/*
 * Code-behind for a WPF control that lists running apps. When the list's selection changes, each
 * app that was selected or deselected is passed to ChangeCheckBoxState on the
 * ActiveAppsDetailViewModel, so selection in the list drives the check state held by the view
 * model.
 */
namespace PhoneCleanView.View.Control.Details.SystemDetail
{
    using PhoneCleanView.Utilities;
    using PhoneCleanView.ViewModel.Control.Details.System;
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for ActiveAppsControl.xaml
    /// </summary>
    public partial class ActiveAppsControl : UserControl
    {
        public ActiveAppsControl()
        {
            this.InitializeComponent();
        }

        private void RunningAppListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ActiveAppsDetailViewModel dataContext = base.DataContext as ActiveAppsDetailViewModel;
            // Nothing happens unless the DataContext is an ActiveAppsDetailViewModel. Added and
            // removed items go to the same ChangeCheckBoxState call, with no flag saying which
            // list they came from. Items that are not RunningAppDetailModel are skipped.
            if (dataContext != null)
            {
                foreach (object addedItem in e.AddedItems)
                {
                    RunningAppDetailModel model = addedItem as RunningAppDetailModel;
                    if (model != null)
                    {
                        dataContext.ChangeCheckBoxState(model);
                    }
                }
                foreach (object removedItem in e.RemovedItems)
                {
                    RunningAppDetailModel removedModel = removedItem as RunningAppDetailModel;
                    if (removedModel != null)
                    {
                        dataContext.ChangeCheckBoxState(removedModel);
                    }
                }
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
        }
    }
}
