#pragma warning disable 1591

namespace PhoneCleanUI.View.Window {
    
    
    /// <summary>
    /// UpdateWindow
    /// </summary>
    public partial class UpdateWindow : System.Windows.Window, System.Windows.Markup.IComponentConnector {
        
        
        #line 29 "..\..\..\..\..\PhoneClean3.0\PhoneClean\View\Window\UpdateWindow.xaml"
        internal System.Windows.Controls.StackPanel MainPanel;
        
        #line default
        #line hidden
        
        
        #line 30 "..\..\..\..\..\PhoneClean3.0\PhoneClean\View\Window\UpdateWindow.xaml"
        internal System.Windows.Controls.StackPanel HeadPanel;
        
        #line default
        #line hidden
        
        
        #line 42 "..\..\..\..\..\PhoneClean3.0\PhoneClean\View\Window\UpdateWindow.xaml"
        internal System.Windows.Controls.StackPanel HeadStackPanel;
        
        #line default
        #line hidden
        
        
        #line 50 "..\..\..\..\..\PhoneClean3.0\PhoneClean\View\Window\UpdateWindow.xaml"
        internal System.Windows.Controls.Label lblTitle;
        
        #line default
        #line hidden
        
        
        #line 56 "..\..\..\..\..\PhoneClean3.0\PhoneClean\View\Window\UpdateWindow.xaml"
        internal PhoneCleanUI.Controls.ImageButton CloseBtn;
        
        #line default
        #line hidden
        
        
        #line 65 "..\..\..\..\..\PhoneClean3.0\PhoneClean\View\Window\UpdateWindow.xaml"
        internal System.Windows.Controls.Border ContentBorder;
        
        #line default
        #line hidden
        
        
        #line 69 "..\..\..\..\..\PhoneClean3.0\PhoneClean\View\Window\UpdateWindow.xaml"
        internal System.Windows.Controls.StackPanel PanelContent;
        
        #line default
        #line hidden
        
        
        #line 70 "..\..\..\..\..\PhoneClean3.0\PhoneClean\View\Window\UpdateWindow.xaml"
        internal System.Windows.Controls.Canvas TopImageCanvas;
        
        #line default
        #line hidden
        
        
        #line 85 "..\..\..\..\..\PhoneClean3.0\PhoneClean\View\Window\UpdateWindow.xaml"
        internal System.Windows.Controls.StackPanel updateContentPanel;
        
        #line default
        #line hidden
        
        
        #line 89 "..\..\..\..\..\PhoneClean3.0\PhoneClean\View\Window\UpdateWindow.xaml"
        internal System.Windows.Controls.WrapPanel buttonPanel;
        
        #line default
        #line hidden
        
        
        #line 99 "..\..\..\..\..\PhoneClean3.0\PhoneClean\View\Window\UpdateWindow.xaml"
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
            System.Uri resourceLocater = new System.Uri("/PhoneClean;component/view/window/updatewindow.xaml", System.UriKind.Relative);
            
            #line 1 "..\..\..\..\..\PhoneClean3.0\PhoneClean\View\Window\UpdateWindow.xaml"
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
            
            #line 6 "..\..\..\..\..\PhoneClean3.0\PhoneClean\View\Window\UpdateWindow.xaml"
            ((PhoneCleanUI.View.Window.UpdateWindow)(target)).Activated += new System.EventHandler(this.Window_Activated);
            
            #line default
            #line hidden
            
            #line 6 "..\..\..\..\..\PhoneClean3.0\PhoneClean\View\Window\UpdateWindow.xaml"
            ((PhoneCleanUI.View.Window.UpdateWindow)(target)).Deactivated += new System.EventHandler(this.Window_Deactivated);
            
            #line default
            #line hidden
            
            #line 6 "..\..\..\..\..\PhoneClean3.0\PhoneClean\View\Window\UpdateWindow.xaml"
            ((PhoneCleanUI.View.Window.UpdateWindow)(target)).Loaded += new System.Windows.RoutedEventHandler(this.Window_Loaded);
            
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
            
            #line 42 "..\..\..\..\..\PhoneClean3.0\PhoneClean\View\Window\UpdateWindow.xaml"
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
            this.TopImageCanvas = ((System.Windows.Controls.Canvas)(target));
            return;
            case 10:
            this.updateContentPanel = ((System.Windows.Controls.StackPanel)(target));
            return;
            case 11:
            this.buttonPanel = ((System.Windows.Controls.WrapPanel)(target));
            return;
            case 12:
            this.BottomBorder = ((System.Windows.Controls.StackPanel)(target));
            return;
            }
            this._contentLoaded = true;
        }
    }
}

#pragma warning restore 1591
