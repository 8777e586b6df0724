/*
 * Numeric identifiers sent to the native library and used to pick wrapper types.
 */
namespace POOM
{
	public enum FolderType : int
	{
		CalendarFolder = 9,
		TasksFolder = 13
	}

	public enum ItemType : int
	{
		NoType = 0,
		Appointment = 1,
		Task = 3,
		Folder = 99,
		Collection = 98,
	}

}
