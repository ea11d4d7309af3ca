/*
 * Adds a Refresh extension that synchronously invokes an empty delegate at Render priority on the
 * element's dispatcher, so queued work at that priority or higher runs first.
 */
namespace USBSecure_V1._0
{
	using System;
	using System.Windows;
	using System.Windows.Automation.Peers;
	using System.Windows.Automation.Provider;
	using System.Windows.Controls;
	
	using System.Windows.Threading;
	
	
	public static class ExtensionMethods
	{
	
		private static Action EmptyDelegate = delegate () { };
		
		public static void Refresh(this UIElement uiElement)
		{
			uiElement.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Render, EmptyDelegate);
		}
	
	}
  
}
