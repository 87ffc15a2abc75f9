/*
 * Keeps the contacts panel's list of pages, loads it from the registry and writes each page's
 * display text and image back to it. Initialize rebuilds the pages from the plugin's registry key;
 * AddContact, RemoveContact and Clear change that list. UpdateDataSource then writes one PageN
 * subkey per page and renders any contact picture into a template-sized PNG in a folder named
 * after the panel. GetDisplayName builds the text shown for a contact and phone field, and
 * InitializeLayouts replaces layout strings with CPR files found beside the assembly.
 */
namespace TitaniumAlloy
{
	using System;
	using System.Collections.Generic;
	using System.Drawing;
	using System.IO;
	using System.Reflection;
	using System.Runtime.InteropServices;
	using System.Windows.Forms;

	using Microsoft.Win32;
	using Microsoft.WindowsMobile.PocketOutlook;

	using TitaniumAlloyPlugin;

	/// <summary>
	/// Titanium Alloy Contacts panel.
	/// </summary>
	internal class ContactsPanel : BasePanel
	{
		/// <summary>
		/// Create an instance of the contacts panel.
		/// </summary>
		public ContactsPanel()
			: base(Common.TitaniumAlloyPluginNames[(int)PluginsIndex.Contacts],
				Common.TitaniumAlloyPluginFriendlyNames[(int)PluginsIndex.Contacts])
		{
		}

		/// <summary>
		/// Display text.
		/// </summary>
		private const string DisplayText = "DisplayText";
		/// <summary>
		/// Contact image.
		/// </summary>
		private const string ContactImage = "ContactImage";

		/// <summary>
		/// Erase cached ids of all owner id contacts.
		/// </summary>
		public void Clear()
		{
			pages.Clear();
		}

		/// <summary>
		/// Initialize plugin.
		/// </summary>
		public override void Initialize()
		{
			// Pages from an earlier load are dropped first, so calling Initialize again rebuilds
			// the list instead of appending duplicates.
			pages.Clear();
			RegistryKey rk = null;
			// Any exception, such as a missing value read as null, ends the loop and is swallowed
			// by the catch, which keeps the pages added so far.
			try
			{
				// CreateSubKey opens the plugin key, or creates it when absent; the finally block
				// closes it.
				rk = Registry.LocalMachine.CreateSubKey(
					Common.TitaniumKeyPath +
					"\\" + Common.TitaniumAlloyPluginNames[(int)PluginsIndex.Contacts]);
				// Pages holds subkey names separated by semicolons; blank entries, including the
				// empty one a trailing semicolon leaves after Split, are skipped below.
				string items = (string)rk.GetValue(Common.Pages);
				foreach (string item in items.Split(new char[] { ';' }))
				{
					if (!item.Trim().Equals(string.Empty))
					{
						RegistryKey key = rk.OpenSubKey(item);
						string id = (string)key.GetValue(Common.ActionURL);
						string skUrl = (string)key.GetValue(Common.SK2URL);
						string displayText = (string)key.GetValue(DisplayText);
						key.Close();
						// Both values keep only the text after the first semicolon plus the eleven
						// characters of TAContacts1, then trim it: for x;TAContacts1 123 the cut
						// starts at 1 + 1 + 11 = 13, which gives 123.
						id = id.Substring(
							id.IndexOf(";") + 1 +
							"TAContacts1".Length)
							.Trim();
						skUrl = skUrl.Substring(
							skUrl.IndexOf(";") + 1 +
							"TAContacts1".Length)
							.Trim();
						// The trimmed action value becomes the page's item id, and the trimmed
						// second soft key value goes in the third argument, the same slot
						// AddContact fills with a phone.
						pages.Add(new ContactsPanelPage(id, displayText, skUrl));
					}
				}
			}
			catch { }
			finally
			{
				if (rk != null) rk.Close();
			}
		}

		/// <summary>
		/// Whether this panel has an add form.
		/// </summary>
		/// <returns>Has an add form.</returns>
		public override bool HasAddForm()
		{
			return true;
		}

		/// <summary>
		/// Whether this panel has an edit form.
		/// </summary>
		/// <returns>Has an edit form.</returns>
		public override bool HasEditForm()
		{
			return true;
		}

		/// <summary>
		/// Get add form.
		/// </summary>
		/// <returns>Add form instance.</returns>
		public override Form GetAddForm()
		{
			// The add form and the edit form are the same class; only the first argument differs,
			// false here and true in GetEditForm.
			return new TAContactsEditForm(false, this);
		}

		/// <summary>
		/// Get edit form.
		/// </summary>
		/// <returns>Edit form instance.</returns>
		public override Form GetEditForm()
		{
			return new TAContactsEditForm(true, this);
		}

		/// <summary>
		/// Decide if this panel supports a resolution.
		/// </summary>
		/// <param name="width">Width of resolution.</param>
		/// <param name="height">Height of resolution.</param>
		/// <returns>True if this resolution is supported by the plugin.</returns>
		public override bool IsResolutionSupported(int width, int height)
		{
			return true;
		}

		/// <summary>
		/// Get contact image.
		/// </summary>
		/// <returns>Contact image file path.</returns>
		private string GetContactImage()
		{
			// The contacts start icon in the Windows folder sets the size of every rendered
			// contact image, and it is stored as the image for a contact without a picture.
			return Path.Combine(
				Common.GetSpecialFolder(Common.SpecialFolders.CSIDL_WINDOWS),
				"start_icon_contacts.png");
		}

		/// <summary>
		/// Add a contact given an id.
		/// </summary>
		/// <param name="id">Id.</param>
		/// <param name="displayName">Display name.</param>
		/// <param name="phone">Phone.</param>
		public void AddContact(string id, string displayName, string phone)
		{
			pages.Add(new ContactsPanelPage(id, displayName, phone));
		}

		/// <summary>
		/// Remove a contact given an id.
		/// </summary>
		/// <param name="itemId">Id.</param>
		public void RemoveContact(string itemId)
		{
			// Only the first page with a matching ItemId is removed; the break ends the loop right
			// after Remove, so enumeration never continues over the changed collection.
			foreach (ContactsPanelPage page in pages)
			{
				if (page.ItemId.Equals(itemId))
				{
					pages.Remove(page);
					break;
				}
			}
		}

		/// <summary>
		/// Get a file-able display name of a contact given contact name fields.
		/// </summary>
		/// <param name="contact">Contact.</param>
		/// <param name="property">Property.</param>
		/// <returns>Name.</returns>
		public static string GetDisplayName(Contact contact, ContactProperty property)
		{
			string name;
			// There are three cases: with no personal name the company is used alone, a name with
			// a company goes through NameAndCompanyFormat, and a name alone goes through
			// NameFormat with first and middle joined as one argument.
			if (contact.FirstName.Equals(string.Empty) &&
				contact.MiddleName.Equals(string.Empty) &&
				contact.LastName.Equals(string.Empty))
			{
				name = string.Format("{0}",
					contact.CompanyName).Trim();
			}
			else if (!contact.CompanyName.Equals(string.Empty))
			{
				name = string.Format(Resources.NameAndCompanyFormat,
					new object[] { contact.FirstName + " " +
					contact.MiddleName + " " + contact.LastName,
					contact.CompanyName }).Trim();
			}
			else
			{
				name = string.Format(
					Resources.NameFormat,
					contact.FirstName + " " +
					contact.MiddleName,
					contact.LastName).Trim();
			}
			// Empty first or middle names leave runs of spaces, so these are collapsed until none
			// remain: Ann, an empty middle name and Lee give Ann  Lee with two spaces, which
			// becomes Ann Lee.
			while (name.IndexOf("  ") >= 0)
			{
				name = name.Replace("  ", " ");
			}
			name = name.Trim();
			string description = string.Empty;
			// Only the ten telephone properties listed get a suffix after a space; any other
			// property leaves the name unchanged.
			switch (property)
			{
				case ContactProperty.MobileTelephoneNumber:
					description = " " + Resources.MobileTelephoneNumberSuffix;
					break;
				case ContactProperty.HomeTelephoneNumber:
					description = " " + Resources.HomeTelephoneNumberSuffix;
					break;
				case ContactProperty.BusinessTelephoneNumber:
					description = " " + Resources.BusinessTelephoneNumberSuffix;
					break;
				case ContactProperty.Business2TelephoneNumber:
					description = " " + Resources.Business2TelephoneNumberSuffix;
					break;
				case ContactProperty.CarTelephoneNumber:
					description = " " + Resources.CarTelephoneNumberSuffix;
					break;
				case ContactProperty.PagerTelephoneNumber:
					description = " " + Resources.PagerNumberSuffix;
					break;
				case ContactProperty.RadioTelephoneNumber:
					description = " " + Resources.RadioTelephoneNumberSuffix;
					break;
				case ContactProperty.Home2TelephoneNumber:
					description = " " + Resources.Home2TelephoneNumberSuffix;
					break;
				case ContactProperty.CompanyTelephoneNumber:
					description = " " + Resources.CompanyTelephoneNumberSuffix;
					break;
				case ContactProperty.AssistantTelephoneNumber:
					description = " " + Resources.AssistantTelephoneNumberSuffix;
					break;
			}
			return name + description;
		}

		/// <summary>
		/// Get a list of contacts.
		/// </summary>
		/// <returns>Contacts.</returns>
		public List<ContactsPanelPage> GetContactsCollection()
		{
			// Copies the pages into a new typed list, so adding to or removing from the result
			// does not change the panel; each entry must be a ContactsPanelPage or the cast
			// throws.
			List<ContactsPanelPage> list =
				new List<ContactsPanelPage>(pages.Count);
			for (int i = 0; i < pages.Count; i++)
			{
				list.Add((ContactsPanelPage)pages[i]);
			}
			return list;
		}

		/// <summary>
		/// Update datasource.
		/// </summary>
		protected override unsafe void UpdateDataSource()
		{
			string baseDirectory =
				Path.GetDirectoryName(
					Assembly.GetExecutingAssembly().Location);
			string contactImagePath = GetContactImage();
			// Rendered images go to a folder named after the panel beside the assembly, as
			// contact0.png, contact1.png and so on, numbered from zero by page index.
			string contactImagePathPattern = Path.Combine(Path.Combine(
				baseDirectory,
				name),
				"contact{0}.png");
			base.UpdateDataSource();
			// The template icon is loaded once and reused for every page; it is disposed after the
			// loop.
			Bitmap contactImage = new Bitmap(contactImagePath);
			// CreateDirectory does nothing when the folder already exists.
			Directory.CreateDirectory(Path.Combine(
				baseDirectory,
				name));
			for (int i = 0; i < pages.Count; i++)
			{
				RegistryKey rk = null;
				try
				{
					ContactsPanelPage page = (ContactsPanelPage)pages[i];
					// Registry subkeys are numbered from one while image files are numbered from
					// zero, so page index 0 pairs Page1 with contact0.png.
					rk = Registry.LocalMachine.CreateSubKey(
						Common.TitaniumKeyPath +
						"\\" +
						name +
						"\\Page" + (i + 1));
					rk.SetValue(DisplayText, page.ContactName);
					// ItemId must parse as an integer; a FormatException leaves the method once
					// the finally block has closed the key.
					Contact c = new Contact(new ItemId(int.Parse(page.ItemId)));
					if (c.Picture != null)
					{
						string path = string.Format(contactImagePathPattern, i);
						// dest covers the whole source picture; dest2 is where that picture lands
						// inside a canvas the size of the template.
						Rectangle dest = new Rectangle();
						dest.Y = dest.X = 0;
						dest.Width = c.Picture.Width;
						dest.Height = c.Picture.Height;
						Rectangle dest2 = new Rectangle();
						// A picture smaller than the template in both directions is centred
						// without scaling: a 40 by 30 picture in a 96 by 96 template lands at 28,
						// 33.
						if (dest.Width < contactImage.Width && dest.Height < contactImage.Height)
						{
							// Central.
							dest2.X =
								(contactImage.Width - dest.Width) / 2;
							dest2.Width = dest.Width;
							dest2.Y =
								(contactImage.Height - dest.Height) / 2;
							dest2.Height = dest.Height;
						}
						else if (dest.Width > dest.Height)
						{
							// Widen.
							dest2.X = 2;
							// Otherwise a wider picture is fitted to the width minus a 2-pixel
							// margin on each side and centred vertically: 200 by 100 in 96 by 96
							// gives 92 by 46 at Y 25.
							dest2.Width = contactImage.Width - 4;
							dest2.Height =
								(int)(((double)dest2.Width /
								(double)dest.Width) * dest.Height);
							dest2.Y =
								(contactImage.Height - dest2.Height) / 2;
						}
						else
						{
							// Heighten.
							dest2.Y = 2;
							// Taller or square pictures are fitted to the height in the same way:
							// 100 by 200 in 96 by 96 gives 46 by 92 at X 25.
							dest2.Height = contactImage.Height - 4;
							dest2.Width =
								(int)(((double)dest2.Height /
								(double)dest.Height) * dest.Width);
							dest2.X =
								(contactImage.Width - dest2.Width) / 2;
						}
						// Only the template's size is used; its pixels are not copied, so the
						// canvas receives just the scaled picture.
						Bitmap clone = new Bitmap(
							contactImage.Width,
							contactImage.Height,
							System.Drawing.Imaging.PixelFormat.Format32bppRgb);
						using (Graphics g = Graphics.FromImage(clone))
						{
							// Draws the full source rectangle into dest2 in pixel units, scaling
							// wherever the two sizes differ.
							g.DrawImage(c.Picture, dest2, dest, GraphicsUnit.Pixel);
						}
						Rectangle bounds = new Rectangle();
						bounds.X = bounds.Y = 0;
						bounds.Width = clone.Width;
						bounds.Height = clone.Height;
						// The buffer stays locked until after WriteImage, because Scan0 is only
						// valid while the bits are locked.
						System.Drawing.Imaging.BitmapData bmpdt =
							clone.LockBits(
								bounds,
								System.Drawing.Imaging.ImageLockMode.WriteOnly,
								System.Drawing.Imaging.PixelFormat.Format32bppRgb);
						// Each pixel is 4 bytes. Byte 3 is first set to 255 everywhere, then
						// cleared to 0 in the bands above, below, left and right of dest2, so only
						// the picture area keeps 255.
						for (int y = 0; y < bmpdt.Height; y++)
						{
							byte* row = ((byte*)bmpdt.Scan0) + (y * bmpdt.Stride);
							for (int x = 0; x < bmpdt.Width; x++)
							{
								row[(x * 4) + 3] = 255;
							}
						}
						// Black up.
						for (int y = 0; y < dest2.Y; y++)
						{
							byte* row = ((byte*)bmpdt.Scan0) + (y * bmpdt.Stride);
							for (int x = 0; x < bmpdt.Width; x++)
							{
								row[(x * 4) + 3] = 0;
							}
						}
						// Black down.
						for (int y = dest2.Y + dest2.Height; y < bmpdt.Height; y++)
						{
							byte* row = ((byte*)bmpdt.Scan0) + (y * bmpdt.Stride);
							for (int x = 0; x < bmpdt.Width; x++)
							{
								row[(x * 4) + 3] = 0;
							}
						}
						// Black left and black right.
						for (int y = 0; y < bmpdt.Height; y++)
						{
							byte* row = ((byte*)bmpdt.Scan0) + (y * bmpdt.Stride);
							for (int x = 0; x < dest2.X; x++)
							{
								row[(x * 4) + 3] = 0;
							}
							for (int x = dest2.X + dest2.Width; x < bmpdt.Width; x++)
							{
								row[(x * 4) + 3] = 0;
							}
						}
						// The native WriteImage receives the locked buffer with its height, width
						// and stride and writes the file at path.
						WriteImage(path, bmpdt.Height, bmpdt.Width, bmpdt.Stride, bmpdt.Scan0);
						clone.UnlockBits(bmpdt);
						clone.Dispose();
						// The page's image value points at the rendered file; without a picture,
						// it points at the template icon instead.
						rk.SetValue(ContactImage, path);
					}
					else
					{
						rk.SetValue(ContactImage, contactImagePath);
					}
				}
				finally
				{
					if (rk != null) rk.Close();
				}
			}
			contactImage.Dispose();
		}

		/// <summary>
		/// Initialize layouts.
		/// </summary>
		protected override void InitializeLayouts()
		{
			// Base layouts are set first; a CPR file found for a resolution index replaces that
			// entry, and a missing file leaves the entry as the base set it.
			base.InitializeLayouts();
			string baseDirectory = Path.GetDirectoryName(
				Assembly.GetExecutingAssembly().Location);
			// Files are looked up as CPR/TAContacts0.cpr upward, to one less than
			// Resolution.Count, beside the assembly.
			for (int i = 0;
				i < (int)Resolution.Count;
				i++)
			{
				if (File.Exists(Path.Combine(
					baseDirectory,
					"CPR" + Path.DirectorySeparatorChar + "TAContacts" + i + ".cpr")))
				{
					StreamReader sr = null;
					try
					{
						sr = new StreamReader(Path.Combine(
							baseDirectory,
							"CPR" + Path.DirectorySeparatorChar +
							"TAContacts" + i + ".cpr"));
						layouts[i] = sr.ReadToEnd();
					}
					finally
					{
						// The reader is closed even if reading fails, and the exception still
						// propagates.
						if (sr != null) sr.Close();
					}
				}
			}
		}

		/// <summary>
		/// Write image.
		/// </summary>
		/// <param name="path">Path to the image file.</param>
		/// <param name="height">Height of bitmap.</param>
		/// <param name="width">Width of bitmap.</param>
		/// <param name="stride">Stride of the bitmap.</param>
		/// <param name="scan0">An IntPtr to the array of data.</param>
		/// <returns>Win32 error code.</returns>
		[DllImport("NativeUtility.dll", EntryPoint = "WriteImage")]
		private static extern UInt32 WriteImage(string path, int height, int width, int stride, IntPtr scan0);
	}
}
