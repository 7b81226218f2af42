/*
 * Transfer directions (import, export or to device), with zero meaning unknown.
 */
namespace PhoneCleanView.Utilities.AppOperate
{
	public enum TransTypeEnum
	{
		Unknown = 0,
		Import = 1,
		Export = 2,
		ToDevice = 3
	}
}
