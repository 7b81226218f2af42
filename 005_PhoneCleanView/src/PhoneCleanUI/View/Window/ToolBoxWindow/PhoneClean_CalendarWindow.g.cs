#pragma warning disable 1591

namespace PhoneCleanUI.View.Window.ToolBoxWindow {
    
    
    /// <summary>
    /// CalendarWindow
    /// </summary>
    public partial class CalendarWindow : System.Windows.Window, System.Windows.Markup.IComponentConnector, System.Windows.Markup.IStyleConnector {
        
        
        #line 70 "..\..\..\..\..\PhoneClean3.0\PhoneClean\View\Window\ToolBoxWindow\CalendarWindow.xaml"
        internal System.Windows.Controls.StackPanel MainPanel;
        
        #line default
        #line hidden
        
        
        #line 71 "..\..\..\..\..\PhoneClean3.0\PhoneClean\View\Window\ToolBoxWindow\CalendarWindow.xaml"
        internal System.Windows.Controls.StackPanel HeadPanel;
        
        #line default
        #line hidden
        
        
        #line 83 "..\..\..\..\..\PhoneClean3.0\PhoneClean\View\Window\ToolBoxWindow\CalendarWindow.xaml"
        internal System.Windows.Controls.StackPanel HeadContentPanel;
        
        #line default
        #line hidden
        
        
        #line 91 "..\..\..\..\..\PhoneClean3.0\PhoneClean\View\Window\ToolBoxWindow\CalendarWindow.xaml"
        internal System.Windows.Controls.Label lblTitle;
        
        #line default
        #line hidden
        
        
        #line 97 "..\..\..\..\..\PhoneClean3.0\PhoneClean\View\Window\ToolBoxWindow\CalendarWindow.xaml"
        internal PhoneCleanUI.Controls.ImageButton MinBtn;
        
        #line default
        #line hidden
        
        
        #line 103 "..\..\..\..\..\PhoneClean3.0\PhoneClean\View\Window\ToolBoxWindow\CalendarWindow.xaml"
        internal PhoneCleanUI.Controls.ImageButton CloseBtn;
        
        #line default
        #line hidden
        
        
        #line 154 "..\..\..\..\..\PhoneClean3.0\PhoneClean\View\Window\ToolBoxWindow\CalendarWindow.xaml"
        internal System.Windows.Controls.ListView CalendarListView;
        
        #line default
        #line hidden
        
        
        #line 162 "..\..\..\..\..\PhoneClean3.0\PhoneClean\View\Window\ToolBoxWindow\CalendarWindow.xaml"
        internal System.Windows.Controls.GridViewColumn checkColumn;
        
        #line default
        #line hidden
        
        
        #line 183 "..\..\..\..\..\PhoneClean3.0\PhoneClean\View\Window\ToolBoxWindow\CalendarWindow.xaml"
        internal System.Windows.Controls.GridViewColumn summaryColumn;
        
        #line default
        #line hidden
        
        
        #line 199 "..\..\..\..\..\PhoneClean3.0\PhoneClean\View\Window\ToolBoxWindow\CalendarWindow.xaml"
        internal System.Windows.Controls.GridViewColumn locationColumn;
        
        #line default
        #line hidden
        
        
        #line 211 "..\..\..\..\..\PhoneClean3.0\PhoneClean\View\Window\ToolBoxWindow\CalendarWindow.xaml"
        internal System.Windows.Controls.GridViewColumn startDateColumn;
        
        #line default
        #line hidden
        
        
        #line 228 "..\..\..\..\..\PhoneClean3.0\PhoneClean\View\Window\ToolBoxWindow\CalendarWindow.xaml"
        internal System.Windows.Controls.GridViewColumn endDateColumn;
        
        #line default
        #line hidden
        
        private bool _contentLoaded;
        
        /// <summary>
        /// InitializeComponent
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        public void InitializeComponent() {
            if (_contentLoaded) {
                return;
            }
            _contentLoaded = true;
            System.Uri resourceLocater = new System.Uri("/PhoneClean;component/view/window/toolboxwindow/calendarwindow.xaml", System.UriKind.Relative);
            
            #line 1 "..\..\..\..\..\PhoneClean3.0\PhoneClean\View\Window\ToolBoxWindow\CalendarWindow.xaml"
            System.Windows.Application.LoadComponent(this, resourceLocater);
            
            #line default
            #line hidden
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        internal System.Delegate _CreateDelegate(System.Type delegateType, string handler) {
            return System.Delegate.CreateDelegate(delegateType, this, handler);
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target) {
            switch (connectionId)
            {
            case 1:
            
            #line 6 "..\..\..\..\..\PhoneClean3.0\PhoneClean\View\Window\ToolBoxWindow\CalendarWindow.xaml"
            ((PhoneCleanUI.View.Window.ToolBoxWindow.CalendarWindow)(target)).Activated += new System.EventHandler(this.Window_Activated);
            
            #line default
            #line hidden
            
            #line 6 "..\..\..\..\..\PhoneClean3.0\PhoneClean\View\Window\ToolBoxWindow\CalendarWindow.xaml"
            ((PhoneCleanUI.View.Window.ToolBoxWindow.CalendarWindow)(target)).Deactivated += new System.EventHandler(this.Window_Deactivated);
            
            #line default
            #line hidden
            
            #line 6 "..\..\..\..\..\PhoneClean3.0\PhoneClean\View\Window\ToolBoxWindow\CalendarWindow.xaml"
            ((PhoneCleanUI.View.Window.ToolBoxWindow.CalendarWindow)(target)).Loaded += new System.Windows.RoutedEventHandler(this.Window_Loaded);
            
            #line default
            #line hidden
            return;
            case 4:
            this.MainPanel = ((System.Windows.Controls.StackPanel)(target));
            return;
            case 5:
            this.HeadPanel = ((System.Windows.Controls.StackPanel)(target));
            
            #line 71 "..\..\..\..\..\PhoneClean3.0\PhoneClean\View\Window\ToolBoxWindow\CalendarWindow.xaml"
            this.HeadPanel.MouseLeftButtonDown += new System.Windows.Input.MouseButtonEventHandler(this.HeadPanel_MouseLeftButtonDown);
            
            #line default
            #line hidden
            return;
            case 6:
            this.HeadContentPanel = ((System.Windows.Controls.StackPanel)(target));
            return;
            case 7:
            this.lblTitle = ((System.Windows.Controls.Label)(target));
            return;
            case 8:
            this.MinBtn = ((PhoneCleanUI.Controls.ImageButton)(target));
            return;
            case 9:
            this.CloseBtn = ((PhoneCleanUI.Controls.ImageButton)(target));
            return;
            case 10:
            
            #line 147 "..\..\..\..\..\PhoneClean3.0\PhoneClean\View\Window\ToolBoxWindow\CalendarWindow.xaml"
            ((System.Windows.Controls.CheckBox)(target)).Click += new System.Windows.RoutedEventHandler(this.CheckBox_Click);
            
            #line default
            #line hidden
            return;
            case 11:
            this.CalendarListView = ((System.Windows.Controls.ListView)(target));
            return;
            case 12:
            this.checkColumn = ((System.Windows.Controls.GridViewColumn)(target));
            return;
            case 14:
            this.summaryColumn = ((System.Windows.Controls.GridViewColumn)(target));
            return;
            case 15:
            this.locationColumn = ((System.Windows.Controls.GridViewColumn)(target));
            return;
            case 16:
            this.startDateColumn = ((System.Windows.Controls.GridViewColumn)(target));
            return;
            case 17:
            this.endDateColumn = ((System.Windows.Controls.GridViewColumn)(target));
            return;
            }
            this._contentLoaded = true;
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        void System.Windows.Markup.IStyleConnector.Connect(int connectionId, object target) {
            switch (connectionId)
            {
            case 2:
            
            #line 149 "..\..\..\..\..\PhoneClean3.0\PhoneClean\View\Window\ToolBoxWindow\CalendarWindow.xaml"
            ((System.Windows.Controls.Border)(target)).MouseLeftButtonDown += new System.Windows.Input.MouseButtonEventHandler(this.itemBorder_MouseLeftButtonDown);
            
            #line default
            #line hidden
            break;
            case 3:
            
            #line 171 "..\..\..\..\..\PhoneClean3.0\PhoneClean\View\Window\ToolBoxWindow\CalendarWindow.xaml"
            ((System.Windows.Controls.TextBlock)(target)).MouseLeftButtonDown += new System.Windows.Input.MouseButtonEventHandler(this.TextBlock_MouseLeftButtonDown);
            
            #line default
            #line hidden
            break;
            case 13:
            
            #line 180 "..\..\..\..\..\PhoneClean3.0\PhoneClean\View\Window\ToolBoxWindow\CalendarWindow.xaml"
            ((System.Windows.Controls.CheckBox)(target)).Click += new System.Windows.RoutedEventHandler(this.ChildCheckBox_Click);
            
            #line default
            #line hidden
            break;
            }
        }
    }
}

#pragma warning restore 1591
