/*
 * Contract that returns a child's rectangle for a given item index.
 */
namespace PhoneCleanView.Controls {
    using System.Windows;
    
    
	public interface IChildInfo
	{
		Rect GetChildRect(int itemIndex);
	}
}
