/*
 * Note attachment kinds, which take the values 0 to 2 in declaration order.
 */
namespace PhoneCleanView.ViewModel.Control.Details
{
	public enum NoteAttachmentTypeEnum
	{
		Image,
		Draw,
		Unkown
	}
}
