namespace USBSecure_V1._0 {
	public partial class App : System.Windows.Application {
		[System.Diagnostics.DebuggerNonUserCode]
		[System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
		public void InitializeComponent() {
			this.StartupUri = new System.Uri("MainWindow.xaml", System.UriKind.Relative);
			
		}
		
		/// <summary>
		/// Application-Einstiegspunkt.
		/// </summary>
		[System.STAThreadAttribute()]
		[System.Diagnostics.DebuggerNonUserCodeAttribute()]
		[System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
		public static void Main() {
			App app = new App();
			app.InitializeComponent();
			app.Run();
		}
	}
}
