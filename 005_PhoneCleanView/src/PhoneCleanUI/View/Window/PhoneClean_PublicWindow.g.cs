#pragma warning disable 1591

namespace PhoneCleanUI.View.Window {
    
    
    /// <summary>
    /// PublicWindow
    /// </summary>
    public partial class PublicWindow : System.Windows.Window, System.Windows.Markup.IComponentConnector {
        
        
        #line 29 "..\..\..\..\..\PhoneClean3.0\PhoneClean\View\Window\PublicWindow.xaml"
        internal System.Windows.Controls.StackPanel MainPanel;
        
        #line default
        #line hidden
        
        
        #line 30 "..\..\..\..\..\PhoneClean3.0\PhoneClean\View\Window\PublicWindow.xaml"
        internal System.Windows.Controls.StackPanel HeadPanel;
        
        #line default
        #line hidden
        
        
        #line 41 "..\..\..\..\..\PhoneClean3.0\PhoneClean\View\Window\PublicWindow.xaml"
        internal System.Windows.Controls.StackPanel HeadStackPanel;
        
        #line default
        #line hidden
        
        
        #line 49 "..\..\..\..\..\PhoneClean3.0\PhoneClean\View\Window\PublicWindow.xaml"
        internal System.Windows.Controls.Label lblTitle;
        
        #line default
        #line hidden
        
        
        #line 55 "..\..\..\..\..\PhoneClean3.0\PhoneClean\View\Window\PublicWindow.xaml"
        internal PhoneCleanUI.Controls.ImageButton CloseBtn;
        
        #line default
        #line hidden
        
        
        #line 66 "..\..\..\..\..\PhoneClean3.0\PhoneClean\View\Window\PublicWindow.xaml"
        internal System.Windows.Controls.Border ContentBorder;
        
        #line default
        #line hidden
        
        
        #line 70 "..\..\..\..\..\PhoneClean3.0\PhoneClean\View\Window\PublicWindow.xaml"
        internal System.Windows.Controls.StackPanel PanelContent;
        
        #line default
        #line hidden
        
        
        #line 136 "..\..\..\..\..\PhoneClean3.0\PhoneClean\View\Window\PublicWindow.xaml"
        internal System.Windows.Controls.StackPanel BottomBorder;
        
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
            System.Uri resourceLocater = new System.Uri("/PhoneClean;component/view/window/publicwindow.xaml", System.UriKind.Relative);
            
            #line 1 "..\..\..\..\..\PhoneClean3.0\PhoneClean\View\Window\PublicWindow.xaml"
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
            
            #line 6 "..\..\..\..\..\PhoneClean3.0\PhoneClean\View\Window\PublicWindow.xaml"
            ((PhoneCleanUI.View.Window.PublicWindow)(target)).Activated += new System.EventHandler(this.Window_Activated);
            
            #line default
            #line hidden
            
            #line 6 "..\..\..\..\..\PhoneClean3.0\PhoneClean\View\Window\PublicWindow.xaml"
            ((PhoneCleanUI.View.Window.PublicWindow)(target)).Deactivated += new System.EventHandler(this.Window_Deactivated);
            
            #line default
            #line hidden
            
            #line 6 "..\..\..\..\..\PhoneClean3.0\PhoneClean\View\Window\PublicWindow.xaml"
            ((PhoneCleanUI.View.Window.PublicWindow)(target)).Loaded += new System.Windows.RoutedEventHandler(this.Window_Loaded);
            
            #line default
            #line hidden
            return;
            case 2:
            this.MainPanel = ((System.Windows.Controls.StackPanel)(target));
            return;
            case 3:
            this.HeadPanel = ((System.Windows.Controls.StackPanel)(target));
            return;
            case 4:
            this.HeadStackPanel = ((System.Windows.Controls.StackPanel)(target));
            
            #line 41 "..\..\..\..\..\PhoneClean3.0\PhoneClean\View\Window\PublicWindow.xaml"
            this.HeadStackPanel.MouseLeftButtonDown += new System.Windows.Input.MouseButtonEventHandler(this.HeadStackPanel_MouseLeftButtonDown);
            
            #line default
            #line hidden
            return;
            case 5:
            this.lblTitle = ((System.Windows.Controls.Label)(target));
            return;
            case 6:
            this.CloseBtn = ((PhoneCleanUI.Controls.ImageButton)(target));
            return;
            case 7:
            this.ContentBorder = ((System.Windows.Controls.Border)(target));
            return;
            case 8:
            this.PanelContent = ((System.Windows.Controls.StackPanel)(target));
            return;
            case 9:
            this.BottomBorder = ((System.Windows.Controls.StackPanel)(target));
            return;
            }
            this._contentLoaded = true;
        }
    }
}

#pragma warning restore 1591
