/*
 * Tests drive the editor's main form without a user, through these steps. Each test writes a
 * settings.xml of definitions beside the running exe and a 64-byte file that starts with a
 * signature. It then builds frmMain with that path and reaches the form's private list, status
 * label and menu items by reflection. It raises edit and drop events on the list, clicks menus,
 * and checks the shown text and the bytes on disk. A timer answers the form's message boxes, and
 * parallel runs are off because every test rewrites the same settings.xml.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace EbenezerClientEditor.Tests
{
	public class FormTests : IDisposable
	{
		/// <summary>
		/// The signature 0x12345678 at offset 0 matches what WriteFile always writes first. The
		/// patches cover a string, a modified int, a full type name, a hex flag, a range offset and
		/// repeated offsets.
		/// </summary>
		private const string SAMPLE =
			"<definition name=\"Sample\" signature_offset=\"0x0\" signature_value=\"0x12345678\">" +
			"<patch name=\"Title\" type=\"string\" max_length=\"8\" offset=\"0x10\"/>" +
			"<patch name=\"Gold\" type=\"int\" value_modifier=\"*100\" offset=\"0x20\"/>" +
			"<patch name=\"Port\" type=\"System.UInt16\" offset=\"0x24\"/>" +
			"<patch name=\"Flags\" type=\"uint\" hex=\"\" offset=\"0x28\"/>" +
			"<patch name=\"Exp\" type=\"long\" offset=\"0x30-0x34\"/>" +
			"<patch name=\"Level\" type=\"short\"><offset>0x38</offset><offset>0x3C</offset></patch>" +
			"</definition>";

		/// <summary>
		/// A Windows Forms timer ticks on the UI thread, including inside a message box's modal
		/// loop, so its handler can close boxes that would otherwise block the test.
		/// </summary>
		private readonly Timer m_boxes = new Timer { Interval = 100 };
		private readonly List<string> m_unexpectedBoxes = new List<string>();
		/// <summary>
		/// This holds the button text to press for the next box only, and it is reset after one
		/// box, so a second box counts as unexpected.
		/// </summary>
		private string m_answer;

		// Answers message boxes from inside their modal loop with the button a test expects for the
		// save prompt, while any other box is closed and fails the test instead of blocking it.
		public FormTests()
		{
			m_boxes.Tick += (s, e) =>
			{
				// The boxes are copied to a list first because clicking or closing them changes
				// Application.OpenForms while it is being walked.
				foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList())
				{
					if (m_answer != null)
						box.Controls.OfType<Button>().First(b => b.Text.Replace("&", "") == m_answer).PerformClick();
					else
					{
						m_unexpectedBoxes.Add(box.Text);
						box.Close();
					}
					m_answer = null;
				}
			};
			m_boxes.Start();
		}

		public void Dispose()
		{
			m_boxes.Dispose();
			// Asserting here fails the test that let an unanswered box appear, after the timer is
			// stopped.
			Assert.Empty(m_unexpectedBoxes);
		}

		private static readonly string Folder = Path.GetDirectoryName(Application.ExecutablePath);

		// settings.xml goes where the program reads it: beside the running exe.
		private static void WriteSettings(string definitions)
		{
			File.WriteAllText(Path.Combine(Folder, "settings.xml"), "<settings>" + definitions + "</settings>");
		}

		// A 64-byte file with the sample signature and the given values at their offsets.
		private static string WriteFile(params object[] offsetsAndValues)
		{
			// 64 bytes reach past the last patch, a short at 0x3C.
			var bytes = new byte[64];
			using (var writer = new BinaryWriter(new MemoryStream(bytes)))
			{
				writer.Write(0x12345678);
				for (int i = 0; i < offsetsAndValues.Length; i += 2)
				{
					writer.Seek((int)offsetsAndValues[i], SeekOrigin.Begin);
					object value = offsetsAndValues[i + 1];
					// The boxed value's runtime type picks the BinaryWriter.Write overload. A
					// char[] of ASCII writes one byte a character, an int writes 4 bytes, and a
					// ushort or short writes 2.
					typeof(BinaryWriter).GetMethod("Write", new[] { value.GetType() }).Invoke(writer, new[] { value });
				}
			}
			// A fresh name in each call keeps tests from reading each other's files.
			string path = Path.Combine(Folder, Guid.NewGuid() + ".exe");
			File.WriteAllBytes(path, bytes);
			return path;
		}

		private static string SampleFile()
		{
			return WriteFile(0x10, "Hello\0xy".ToCharArray(), 0x20, 500, 0x24, (ushort)0x1234, 0x28, 0xBEEFu, 0x30, 1, 0x34, 2, 0x38, (short)7, 0x3C, (short)7);
		}

		private static byte[] Bytes(string path)
		{
			// FileShare.ReadWrite lets the read proceed even if another handle has the file open
			// for writing.
			using (var stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
			{
				var bytes = new byte[stream.Length];
				stream.Read(bytes, 0, bytes.Length);
				return bytes;
			}
		}

		private static T Get<T>(frmMain form, string field)
		{
			// The field is looked up by name, so a renamed field makes GetField return null and
			// the call throws.
			return (T)typeof(frmMain).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
		}

		private static string[] Values(frmMain form)
		{
			return Get<ListView>(form, "lvwData").Items.Cast<ListViewItem>().Select(i => i.Text).ToArray();
		}

		private static string Status(frmMain form)
		{
			return Get<ToolStripStatusLabel>(form, "lblStatus").Text;
		}

		private static void Click(frmMain form, string menuItem)
		{
			Get<ToolStripMenuItem>(form, menuItem).PerformClick();
		}

		// Raises a protected event of the list as the control itself would.
		private static void Raise(frmMain form, string method, EventArgs args)
		{
			typeof(ListView).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Get<ListView>(form, "lvwData"), new object[] { args });
		}

		private static void Edit(frmMain form, int row, string label)
		{
			// This stands in for the user finishing an edit of the row's first column with the
			// given text.
			Raise(form, "OnAfterLabelEdit", new LabelEditEventArgs(row, label));
		}

		[Fact]
		public void StartListsEveryPatchWithItsCurrentValue()
		{
			WriteSettings(SAMPLE);
			var form = new frmMain(new[] { SampleFile() });

			Assert.Equal("Identified as Sample. Loaded 6 patches.", Status(form));
			// The string stops at its first NUL; Gold shows stored 500 divided by its "*100".
			Assert.Equal(new[] { "Hello", "5", "4660", "0xBEEF", "4294967298", "7" }, Values(form));
		}

		[Fact]
		public void DroppedFileIsLoadedAndListed()
		{
			WriteSettings(SAMPLE);
			var form = new frmMain(new[] { SampleFile() });

			string dropped = WriteFile(0x10, "Bye".ToCharArray(), 0x20, 900);
			Raise(form, "OnDragDrop", new DragEventArgs(new DataObject(DataFormats.FileDrop, new[] { dropped }), 0, 0, 0, DragDropEffects.All, DragDropEffects.All));

			// The dropped file sets only Title and Gold, so the other patches read zero. Gold's
			// stored 900 shows as 9.
			Assert.Equal(new[] { "Bye", "9", "0", "0x0", "0", "0" }, Values(form));
		}

		[Fact]
		public void EditedValuesAreWrittenWhereThePatchSaysOnSave()
		{
			WriteSettings(SAMPLE);
			string path = SampleFile();
			byte[] original = Bytes(path);
			var form = new frmMain(new[] { path });

			// U+00E9 is stored as the single byte 0xE9.
			Edit(form, 0, "n\u00E9");
			Edit(form, 1, "12");
			Edit(form, 2, "8738");
			// 12884901892 is 3·2^32+4, and the save puts 3 at 0x30 and 4 at 0x34, high half first.
			// The same rule reads 1 and 2 as 4294967298.
			Edit(form, 4, "12884901892");
			Edit(form, 5, "9");
			Assert.EndsWith(" *", form.Text);
			// Edits only mark the title with " *"; the file is untouched until a save.
			Assert.Equal(original, Bytes(path));

			Click(form, "saveExecutableToolStripMenuItem");

			Assert.DoesNotContain("*", form.Text);
			byte[] saved = Bytes(path);
			// One byte a character, so "n\u00E9" and its padding fill the 8 bytes and no more.
			Assert.Equal(new byte[] { (byte)'n', 0xE9, 0, 0, 0, 0, 0, 0 }, saved.Skip(0x10).Take(8));
			// The entered 12 times the "*100" modifier gives 1200.
			Assert.Equal(1200, BitConverter.ToInt32(saved, 0x20));
			Assert.Equal(8738, BitConverter.ToUInt16(saved, 0x24));
			Assert.Equal(3, BitConverter.ToInt32(saved, 0x30));
			Assert.Equal(4, BitConverter.ToInt32(saved, 0x34));
			Assert.Equal(9, BitConverter.ToInt16(saved, 0x38));
			Assert.Equal(9, BitConverter.ToInt16(saved, 0x3C));
			// The save keeps the file's previous content in a .bak copy beside it.
			Assert.Equal(original, Bytes(path + ".bak"));
		}

		[Fact]
		public void ReloadSettingsRebuildsTheListFromTheNewDefinitions()
		{
			WriteSettings(SAMPLE);
			var form = new frmMain(new[] { SampleFile() });
			Edit(form, 2, "8738");

			WriteSettings("<definition name=\"Changed\" signature_offset=\"0\" signature_value=\"305419896\"><patch name=\"Port\" type=\"ushort\" offset=\"36\"/></definition>");
			// Answered No, the edit is not saved yet but is still what the list shows and a save writes.
			m_answer = "No";
			Click(form, "reloadSettingsToolStripMenuItem");

			// The new definition still matches the signature in decimal form, and its one patch
			// reads the unsaved 8738 at offset 36.
			Assert.Equal("Identified as Changed. Loaded 1 patches.", Status(form));
			Assert.Equal(new[] { "8738" }, Values(form));
		}

		[Fact]
		public void UnknownFileIsReportedAndUnloaded()
		{
			WriteSettings("<definition name=\"Other\" signature_offset=\"0\" signature_value=\"1\"><patch name=\"Gold\" type=\"int\" offset=\"32\"/></definition>");
			var form = new frmMain(new[] { SampleFile() });

			Assert.StartsWith("Unknown file", Status(form));
			// A signature mismatch leaves no patches listed.
			Assert.Empty(Values(form));

			// Even once a definition matches, the unloaded file is not read again.
			WriteSettings(SAMPLE);
			Click(form, "reloadSettingsToolStripMenuItem");
			Assert.Empty(Values(form));
		}

		[Fact]
		public void ExitWithAPendingEditSavesWhenAnsweredYes()
		{
			WriteSettings(SAMPLE);
			string path = SampleFile();
			var form = new frmMain(new[] { path });
			form.Show();
			Edit(form, 5, "9");

			m_answer = "Yes";
			Click(form, "exitToolStripMenuItem");
			// Takes the quit message that Application.Exit posts, which would otherwise close the
			// next test's message box unanswered.
			Application.DoEvents();

			// Answering Yes wrote the pending 9 before exit.
			Assert.Equal(9, BitConverter.ToInt16(Bytes(path), 0x38));
		}

		[Fact]
		public void ModifiersApplyOnWriteAndReverseOnReadWhileHexShowsTheStoredNumber()
		{
			WriteSettings("<definition name=\"Modifiers\" signature_offset=\"0\" signature_value=\"0x12345678\">" +
				"<patch name=\"Times\" type=\"int\" value_modifier=\"*100\" offset=\"0x10\"/>" +
				"<patch name=\"Divided\" type=\"int\" value_modifier=\"/2\" offset=\"0x14\"/>" +
				"<patch name=\"Plus\" type=\"int\" value_modifier=\"+5\" offset=\"0x18\"/>" +
				"<patch name=\"Minus\" type=\"int\" value_modifier=\"-5\" offset=\"0x1C\"/>" +
				"<patch name=\"Hex\" type=\"int\" value_modifier=\"*100\" hex=\"\" offset=\"0x20\"/>" +
				"</definition>");
			string path = WriteFile(0x10, 500, 0x14, 10, 0x18, 15, 0x1C, 15, 0x20, 500);
			var form = new frmMain(new[] { path });

			// Reading reverses each modifier: 500/100 gives 5, 10·2 gives 20, 15−5 gives 10 and
			// 15+5 gives 20. The hex patch shows the stored 500 as 0x1F4 without applying its
			// modifier.
			Assert.Equal(new[] { "5", "20", "10", "20", "0x1F4" }, Values(form));

			for (int row = 0; row < 4; row++)
				Edit(form, row, "7");
			Click(form, "saveExecutableToolStripMenuItem");

			byte[] saved = Bytes(path);
			// Writing applies each modifier with integer arithmetic: 7·100 is 700, 7/2 is 3, 7+5
			// is 12 and 7−5 is 2.
			Assert.Equal(new[] { 700, 3, 12, 2 }, new[] { 0x10, 0x14, 0x18, 0x1C }.Select(o => BitConverter.ToInt32(saved, o)));
		}

		[Fact]
		public void NumbersAreEnteredAsDecimalOrInThreeHexForms()
		{
			WriteSettings("<definition name=\"Numbers\" signature_offset=\"0\" signature_value=\"0x12345678\">" +
				"<patch name=\"A\" type=\"int\" offset=\"0x10\"/><patch name=\"B\" type=\"int\" offset=\"0x14\"/>" +
				"<patch name=\"C\" type=\"int\" offset=\"0x18\"/><patch name=\"D\" type=\"int\" offset=\"0x1C\"/>" +
				"</definition>");
			// With no arguments the file holds only the signature, and every patch starts at zero.
			string path = WriteFile();
			var form = new frmMain(new[] { path });

			Edit(form, 0, "16");
			Edit(form, 1, "0x1F");
			Edit(form, 2, "x2F");
			Edit(form, 3, "H3F");
			Click(form, "saveExecutableToolStripMenuItem");

			byte[] saved = Bytes(path);
			// "0x", a bare "x" and "H" prefixes all read the rest as hex, while "16" stays
			// decimal.
			Assert.Equal(new[] { 16, 0x1F, 0x2F, 0x3F }, new[] { 0x10, 0x14, 0x18, 0x1C }.Select(o => BitConverter.ToInt32(saved, o)));
		}

		[Fact]
		public void FirstMatchingDefinitionWins()
		{
			WriteSettings("<definition name=\"Other\" signature_offset=\"0\" signature_value=\"1\"/>" +
				"<definition name=\"First\" signature_offset=\"0\" signature_value=\"0x12345678\"/>" +
				"<definition name=\"Second\" signature_offset=\"0\" signature_value=\"0x12345678\"/>");
			var form = new frmMain(new[] { SampleFile() });

			// "Other" fails the signature, and of the two matching definitions the earlier one is
			// used. It has no patches, so 0 are loaded.
			Assert.Equal("Identified as First. Loaded 0 patches.", Status(form));
		}
	}
}
