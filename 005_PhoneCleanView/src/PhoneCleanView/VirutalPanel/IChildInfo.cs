using System.Windows;

namespace PhoneCleanView.VirutalPanel
{
	/// <summary>
	/// class IChildInfo is a interface. The class'child entities must have it.
	/// </summary>
	public interface IChildInfo
	{
		/// <summary>
		/// The method get the child's size.
		/// </summary>
		Rect GetChildRect(int itemIndex);
	}
}
