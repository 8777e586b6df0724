/*
 * Runs GSlidePOOM's private static Main by reflection against a text PIM store named by the
 * PIM_STORE environment variable, then reads back the JSON file that Main writes. Store writes the
 * store and sets the variable, Day builds dates relative to today, and Main places the output file
 * in the test folder. The jobs check which appointments, tasks and contacts are written and in
 * what order, string escaping, the optional callback program and the error files. PoomRules calls
 * private helpers of OutlookItem, ErrorHlp and Folder directly.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Threading;
using GSlidePOOM;
using POOM;
using Xunit;

namespace Suite.Tests
{
	/// <summary>GSlidePOOM run as Main joins it, against a PIM store file written here (PIM_STORE names it).</summary>
	public static class Poom
	{
		/// <summary>
		/// Uses the invariant yyyy-MM-dd form for a date the given number of days from today, so
		/// the store's dates move with the current day.
		/// </summary>
		public static string Day(int days, string time)
		{
			return DateTime.Today.AddDays(days).ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) + " " + time;
		}

		public static string Store(string dir, string text)
		{
			string path = Path.Combine(dir, "store.txt");
			File.WriteAllText(path, text);
			// The variable is set for the whole process, so a test must set PIM_STORE, through
			// Store or directly, before Main runs.
			Environment.SetEnvironmentVariable("PIM_STORE", path);
			return path;
		}

		// GSlidePOOM.exe member out [callback]
		public static string Main(string dir, params string[] args)
		{
			// args[1] is the output file. It is made absolute in the test folder so that the
			// result can be read back from there; an exception thrown inside Main reaches the test
			// wrapped in TargetInvocationException.
			args[1] = Path.Combine(dir, args[1]);
			typeof(Form1).GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { args });
			return File.ReadAllText(args[1]);
		}
	}

	public class PoomAppointmentsJob
	{
		[Fact]
		public void WritesTodaysAppointmentsSortedByStart()
		{
			string dir = Run.Temp("poom");
			Poom.Store(dir, "[appointment]\nSubject=Lunch\nStart=" + Poom.Day(0, "12:30") + "\nEnd=" + Poom.Day(0, "13:00") + "\nBody=with Anna\n"
				+ "[appointment]\nSubject=Yesterday\nStart=" + Poom.Day(-1, "10:00") + "\n"
				+ "[appointment]\nSubject=Standup\nStart=" + Poom.Day(0, "09:00") + "\nEnd=" + Poom.Day(0, "09:15") + "\n"
				+ "[appointment]\nSubject=Tomorrow\nStart=" + Poom.Day(1, "08:00") + "\n");

			string json = Poom.Main(dir, "appointments", "a.js");

			// Only today's appointments are written, ordered by start, so Standup at 09:00 gets id
			// 1 ahead of Lunch at 12:30, even though Lunch comes first in the store. Dates appear
			// in DateTime's default string form.
			Assert.StartsWith("{items:[{\"id\":\"1\",\"name\":\"Standup\"", json);
			Assert.Contains("{\"id\":\"2\",\"name\":\"Lunch\",\"objecttypename\":\"appointment\",\"body\":\"with Anna\",\"validfromdate\":\""
				+ DateTime.Today.AddHours(12.5) + "\",\"validuntildate\":\"" + DateTime.Today.AddHours(13) + "\"}", json);
			Assert.DoesNotContain("Yesterday", json);
			Assert.DoesNotContain("Tomorrow", json);
		}
	}

	public class PoomTasksJob
	{
		[Fact]
		public void WritesTasksStartingTodayOrLaterSortedByDueDate()
		{
			string dir = Run.Temp("poom");
			Poom.Store(dir, "[task]\nSubject=Someday\n[task]\nSubject=Later\nStartDate=" + Poom.Day(3, "00:00") + "\nDueDate=" + Poom.Day(9, "00:00") + "\n"
				+ "[task]\nSubject=Started\nStartDate=" + Poom.Day(-1, "00:00") + "\nDueDate=" + Poom.Day(1, "00:00") + "\n"
				+ "[task]\nSubject=Today\nStartDate=" + Poom.Day(0, "00:00") + "\nDueDate=" + Poom.Day(5, "00:00") + "\nBody=call\n");

			string json = Poom.Main(dir, "tasks", "t.js");

			// Tasks that started before today are left out. The rest are ordered by due date: the
			// task due in 5 days comes before Later, which is due in 9.
			Assert.StartsWith("{items:[{\"id\":\"1\",\"name\":\"Today\",\"objecttypename\":\"task\",\"body\":\"call\",\"validfromdate\":\""
				+ DateTime.Today + "\",\"validuntildate\":\"" + DateTime.Today.AddDays(5) + "\"},{\"id\":\"2\",\"name\":\"Later\"", json);
			Assert.Contains("{\"id\":\"3\",\"name\":\"Someday\"", json); // no dates: POOM's "no date" starts and is due last
			Assert.DoesNotContain("Started", json);
		}
	}

	public class PoomContactsJob
	{
		[Fact]
		public void WritesEveryContactWithItsProperties()
		{
			string dir = Run.Temp("poom");
			Poom.Store(dir, "[appointment]\nSubject=Lunch\n[contact]\nFirstName=Anna\nLastName=Berg\nCompanyName=Acme\nBirthday=1990-05-04\n"
				+ "MobileTelephoneNumber=0170 1\nEmail1Address=anna@example.com\n[contact]\nFirstName=Ben\nHomeTelephoneNumber=030 5\n");

			string json = Poom.Main(dir, "contacts", "c.js");

			// Only contacts are written. The name is first and last name joined by ", ", which
			// leaves a trailing ", " when there is no last name, and property keys are the field
			// names in lower case, with Email1Address written as emailaddress.
			Assert.Contains("{\"id\":\"1\",\"name\":\"Anna, Berg\",\"objecttypename\":\"contact\",\"body\":\"\",\"properties\":[{\"companyname\":\"Acme\",", json);
			Assert.Contains("\"birthday\":\"" + new DateTime(1990, 5, 4) + "\",", json);
			Assert.Contains("\"mobiletelephonenumber\":\"0170 1\",\"emailaddress\":\"anna@example.com\",", json);
			Assert.Contains("{\"id\":\"2\",\"name\":\"Ben, \"", json);
			Assert.Contains("\"hometelephonenumber\":\"030 5\",", json);
			Assert.DoesNotContain("Lunch", json);
		}
	}

	public class PoomText
	{
		[Fact]
		public void QuotesAndBackslashesAreEscapedInTheJson()
		{
			string dir = Run.Temp("poom");
			Poom.Store(dir, "[appointment]\nSubject=Say \"hi\"\nStart=" + Poom.Day(0, "09:00") + "\nBody=see C:\\notes\n"
				+ "[contact]\nFirstName=Anna \"A\"\nLastName=Berg\nBody=x\\y\n");

			// In the expected strings, each quote from the store appears as backslash-quote and
			// each backslash as two backslashes, in names and bodies alike.
			Assert.Contains("\"name\":\"Say \\\"hi\\\"\",\"objecttypename\":\"appointment\",\"body\":\"see C:\\\\notes\"", Poom.Main(dir, "appointments", "a.js"));
			Assert.Contains("\"name\":\"Anna \\\"A\\\", Berg\",\"objecttypename\":\"contact\",\"body\":\"x\\\\y\"", Poom.Main(dir, "contacts", "c.js"));
		}
	}

	public class PoomCallbackJob
	{
		[Fact]
		public void StartsTheCallbackAfterWriting()
		{
			string dir = Run.Temp("poom");
			Poom.Store(dir, "[task]\nSubject=Now\nStartDate=" + Poom.Day(0, "00:00") + "\n");
			string script = Path.Combine(dir, "callback.sh"), mark = Path.Combine(dir, "called");
			// The script copies the written t.js into the marker file, so finding the task in the
			// marker shows that the callback started after the output was complete.
			File.WriteAllText(script, "#!/bin/sh\ncat \"" + Path.Combine(dir, "t.js") + "\" > \"" + mark + "\"\n");
			Process.Start("chmod", "+x " + script).WaitForExit();

			Poom.Main(dir, "tasks", "t.js", script);

			// The callback runs in its own process, so the test polls for up to about five
			// seconds.
			for (int i = 0; i < 50 && !File.Exists(mark); i++)
				Thread.Sleep(100);
			Assert.Contains("\"name\":\"Now\"", File.ReadAllText(mark));
			Assert.False(File.Exists(Path.Combine(dir, "t.js.error.js")));
		}

		[Fact]
		public void ACallbackThatCannotStartWritesTheErrorFile()
		{
			string dir = Run.Temp("poom");
			Poom.Store(dir, "");

			// A callback that cannot start still leaves the normal output, here {items:[]} for an
			// empty store, and writes an error item to the output path with ".error.js" appended.
			Assert.Equal("{items:[]}\n", Poom.Main(dir, "tasks", "t.js", Path.Combine(dir, "missing.exe")));
			Assert.StartsWith("{\"id\":\"0\",\"name\":\"Error\",\"body\":\"Error occured when calling callback ", File.ReadAllText(Path.Combine(dir, "t.js.error.js")));
		}
	}

	public class PoomErrors
	{
		[Theory]
		[InlineData("tasks")]
		[InlineData("contacts")]
		public void AStoreThatCannotBeReadWritesTheErrorItem(string member)
		{
			string dir = Run.Temp("poom");
			// PIM_STORE names a file that is never written, so reading the store fails and the
			// output holds a single error item with id 0 that names the member.
			Environment.SetEnvironmentVariable("PIM_STORE", Path.Combine(dir, "none.txt"));

			Assert.StartsWith("{\"id\":\"0\",\"name\":\"Error\",\"body\":\"Error occured when retrieving " + member + ". ", Poom.Main(dir, member, "e.js"));
		}

		[Fact]
		public void AnUnknownMemberWritesAnEmptyFile()
		{
			string dir = Run.Temp("poom");
			Poom.Store(dir, "[task]\nSubject=Now\nStartDate=" + Poom.Day(0, "00:00") + "\n");

			// A member name that is not handled leaves the output as just a newline, even though
			// the store holds a task.
			Assert.Equal("\n", Poom.Main(dir, "emails", "x.js"));
		}
	}

	public class PoomRules
	{
		/// <summary>
		/// The wrapper exception is removed so that tests see the ArgumentException the helper
		/// itself throws.
		/// </summary>
		static long Ticks(double date)
		{
			try
			{
				return (long)typeof(OutlookItem).GetMethod("DoubleDateToTicks", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { date });
			}
			catch (TargetInvocationException e)
			{
				throw e.InnerException;
			}
		}

		[Theory]
		[InlineData(1.5)]
		[InlineData(-1.5)]
		public void DoubleDateToTicksReadsOleDates(double date)
		{
			// The helper must agree with DateTime.FromOADate, for negative values as well as
			// positive ones.
			Assert.Equal(DateTime.FromOADate(date).Ticks, Ticks(date));
		}

		[Theory]
		[InlineData(2958466.0)]
		[InlineData(-657435.0)]
		public void DoubleDateToTicksRefusesDatesOutOfRange(double date)
		{
			// These values are expected to be refused with an ArgumentException whose message is
			// "Invalid date".
			Assert.Equal("Invalid date", Assert.Throws<ArgumentException>(() => Ticks(date)).Message);
		}

		[Theory]
		[InlineData(0, false)]
		[InlineData(-2147467259, true)]
		public void TestHRThrowsOnNegativeResults(int hr, bool throws)
		{
			Exception e = Record.Exception(() => ErrorHlp.TestHR(hr));
			Assert.Equal(throws, e is PoomException && ((PoomException)e).HResult == hr);
			// Zero must not throw. A negative result must throw a PoomException carrying that same
			// value, and the second check rules out any other exception.
			Assert.Equal(throws, e != null);
		}

		[Theory]
		[InlineData(FolderType.CalendarFolder, ItemType.Appointment)]
		[InlineData(FolderType.TasksFolder, ItemType.Task)]
		[InlineData((FolderType)10, ItemType.NoType)]
		public void ItemTypeFromFolderTypeMapsFolders(FolderType folder, ItemType item)
		{
			// The Folder is built through its non-public constructor with a zero handle only so
			// that ItemTypeFromFolderType can be called. A folder value with no mapping, 10 here,
			// is expected to give NoType.
			object f = Activator.CreateInstance(typeof(POOM.Folder), BindingFlags.NonPublic | BindingFlags.Instance, null, new object[] { IntPtr.Zero, folder }, null);
			Assert.Equal(item, typeof(POOM.Folder).GetMethod("ItemTypeFromFolderType", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(f, new object[] { folder }));
		}
	}
}
