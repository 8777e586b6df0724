// Stand-in for the device SDK's Microsoft.WindowsMobile.PocketOutlook, with the members GetContacts uses.
// It serves the contacts of the PIM store that stubs/nativepoom.c serves: the plain text file named by
// the environment variable PIM_STORE, whose [contact] sections hold Name=Value lines (see the README).
// ItemId is the contact's position among the store's contacts; Anniversary and Birthday are yyyy-MM-dd.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace Microsoft.WindowsMobile.PocketOutlook
{
	public class OutlookSession : IDisposable
	{
		ContactFolder contacts = new ContactFolder();

		public OutlookSession()
		{
			Contact contact = null;

			foreach (string line in File.ReadAllLines(Environment.GetEnvironmentVariable("PIM_STORE") ?? ""))
			{
				string s = line.Trim();
				int eq = s.IndexOf('=');

				if (s.StartsWith("["))
				{
					contact = s.StartsWith("[contact]") ? new Contact(contacts.Items.Count + 1) : null;
					if (contact != null)
						contacts.Items.Add(contact);
				}
				else if (contact != null && !s.StartsWith("#") && eq > 0)
					contact.values[s.Substring(0, eq).Trim()] = s.Substring(eq + 1).Trim();
			}
		}

		public ContactFolder Contacts
		{
			get { return contacts; }
		}

		public void Dispose()
		{
		}
	}

	public class ContactFolder
	{
		ContactCollection items = new ContactCollection();

		public ContactCollection Items
		{
			get { return items; }
		}
	}

	public class ContactCollection : List<Contact>
	{
	}

	public class Contact
	{
		internal Dictionary<string, string> values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
		int id;

		internal Contact(int id)
		{
			this.id = id;
		}

		string Text(string name)
		{
			string value;
			return values.TryGetValue(name, out value) ? value : "";
		}

		DateTime Date(string name)
		{
			string value = Text(name);
			return value == "" ? DateTime.MinValue : DateTime.ParseExact(value, "yyyy-MM-dd", CultureInfo.InvariantCulture);
		}

		public int ItemId { get { return id; } }
		public string FirstName { get { return Text("FirstName"); } }
		public string LastName { get { return Text("LastName"); } }
		public string Body { get { return Text("Body"); } }
		public string CompanyName { get { return Text("CompanyName"); } }
		public DateTime Anniversary { get { return Date("Anniversary"); } }
		public DateTime Birthday { get { return Date("Birthday"); } }
		public string BusinessTelephoneNumber { get { return Text("BusinessTelephoneNumber"); } }
		public string MobileTelephoneNumber { get { return Text("MobileTelephoneNumber"); } }
		public string Email1Address { get { return Text("Email1Address"); } }
		public string HomeTelephoneNumber { get { return Text("HomeTelephoneNumber"); } }
	}
}
