/*
 * Loads an executable into a Patch object and matches it against definitions read from
 * settings.xml by comparing a 32-bit value at each definition's signature offset. Each patch of
 * the matched definition becomes a ListView row whose hidden subitems carry its type, max length,
 * offsets, modifier and hex flag. ReadValue and lvwData_AfterLabelEdit later read those subitems
 * back to move values between the list and the file. LoadSettings must have filled m_settings
 * before ReadData runs, and every save goes through SavePrompt and Save.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;
using System.Resources;
using System.Reflection;
using System.Xml;
using System.IO;

namespace EbenezerClientEditor
{
	public partial class frmMain : Form
	{
		// Constants
		private const string FILE_DIALOG_TITLE = "Select executable (*.exe)";
		/// <summary>
		/// Also accepts .exe.bak files.
		/// </summary>
		private const string EXTENSION_FILTER = "Executables|*.exe;*.exe.bak";

		// [Xml] Settings.xml definitions
		public struct FileOffset
		{
			/// <summary>
			/// The first offset, and the only one when Offset2 is zero.
			/// </summary>
			public int Offset;
			/// <summary>
			/// A non-zero value marks a pair of offsets, which are read with ReadLong and written
			/// with WriteLong instead of as a single typed value.
			/// </summary>
			public int Offset2;
			public FileOffset(int offset, int offset2 = 0)
			{
				Offset = offset;
				Offset2 = offset2;
			}
		}
		/// <summary>
		/// One editable value from settings.xml. The modifier, such as "*100", is applied on write
		/// and reversed on read.
		/// </summary>
		private struct FilePatch
		{
			public string name;
			public string type;
			public int max_length;
			public string value_modifier;
			public bool display_hex;
			public List<FileOffset> offsets;
		}
		/// <summary>
		/// A file matches this definition when the Int32 at signature_offset equals
		/// signature_value.
		/// </summary>
		private struct Definition
		{
			public string name;
			public int signature_offset;
			public int signature_value;
			public List<FilePatch> patches;
		}

		private string m_title = "Ebenezer/Client Editor 1.07 BETA r6 (talvotra - www.jalrino.example - 2012)";

		/// <summary>
		/// Shared by every handler. Its loaded state decides whether there is anything to read,
		/// edit or save.
		/// </summary>
		private Patch					m_patchFile;
		/// <summary>
		/// Maps short type names from settings.xml to framework type names, so that generic methods
		/// can be picked by reflection.
		/// </summary>
		private Dictionary<string,string> m_types;
		private List<Definition>		m_settings;
		/// <summary>
		/// Set by IdentifyFile and read by ReadData.
		/// </summary>
		private Definition				m_currentDefinition;

		/// <summary>
		/// Order matters: m_types and m_settings must be filled before LoadFile, because LoadFile
		/// ends in ReadData, which identifies the file and resolves types. A first argument is
		/// loaded directly, without the dialog.
		/// </summary>
		public frmMain(string [] args)
		{
			m_patchFile = new Patch();
			m_settings = new List<Definition>();
			m_types = new Dictionary<string,string>();

			InitializeComponent();

			// Fill type dictionary. Arrrgh C++.
			m_types.Add("long",		"System.Int64");
			m_types.Add("ulong",	"System.UInt64");
			m_types.Add("int",		"System.Int32");
			m_types.Add("uint",		"System.UInt32");
			m_types.Add("short",	"System.Int16");
			m_types.Add("ushort",	"System.UInt16");
			m_types.Add("sbyte",	"System.SByte");
			m_types.Add("byte",		"System.Byte");

			// Read settings.xml
			LoadSettings();

			// Load file (or prompt)
			if (args.Length > 0)
				LoadFile(args[0]);
			else
				LoadFile();
		}

		private void loadToolStripMenuItem_Click(object sender, EventArgs e)
		{
			LoadFile();
		}

		private void saveExecutableToolStripMenuItem_Click(object sender, EventArgs e)
		{
			Save();
		}

		/// <summary>
		/// After offering to save, rereads settings.xml and re-identifies the already loaded file,
		/// so edited definitions take effect without reopening it.
		/// </summary>
		private void reloadSettingsToolStripMenuItem_Click(object sender, EventArgs e)
		{
			if (SavePrompt())
				Save();

			LoadSettings();
			ReadData();
		}

		private void frmMain_Load(object sender, EventArgs e)
		{
			this.Text = m_title;
			Activate();
		}

		/// <summary>
		/// m_settings is cleared only after the XML has loaded, so a missing or malformed file
		/// keeps the previous definitions. An exception partway through keeps the definitions added
		/// so far.
		/// </summary>
		private void LoadSettings()
		{
			XmlDocument xDoc = new XmlDocument();
			try
			{
				// settings.xml is in the path of the .exe
				String path = Application.ExecutablePath;
				path = Path.GetDirectoryName(path);
				xDoc.Load(Path.Combine(path, "settings.xml"));

				var xNodes = xDoc.SelectNodes("/settings/definition");
				m_settings.Clear();

				foreach (XmlNode xDefinition in xNodes)
				{
					Definition def = new Definition();
					def.name = getNodeAttr(xDefinition, "name");
					// Signature numbers go through getNumber, so hex forms are accepted. An
					// unparsable value becomes 0.
					def.signature_offset = getNumber<Int32>(getNodeAttr(xDefinition, "signature_offset"), true);
					def.signature_value = getNumber<Int32>(getNodeAttr(xDefinition, "signature_value"), true);
					def.patches = new List<FilePatch>();

					foreach (XmlNode xPatch in xDefinition.ChildNodes)
					{
						FilePatch patch = new FilePatch();
						patch.name = getNodeAttr(xPatch, "name");
						patch.type = getNodeAttr(xPatch, "type");
						patch.value_modifier = getNodeAttr(xPatch, "value_modifier");
						// Only the presence of the hex attribute matters, not its value.
						patch.display_hex = getNodeAttr(xPatch, "hex") != null;
						// max_length stays 0 when the attribute is missing or not a decimal
						// number.
						Int32.TryParse(getNodeAttr(xPatch, "max_length"), out patch.max_length);
                        patch.offsets = new List<FileOffset>();

                        // An offset attribute takes priority, and any child offset nodes are then
                        // ignored.
                        if (xPatch.Attributes.GetNamedItem("offset") != null)
                        {
                            // 1 offset supplied as attribute.
                            parse_offsets(patch.offsets, xPatch.Attributes["offset"].Value);
                        }
                        else
                        {
                            // could be multiple offsets - get child nodes.
                            foreach (XmlNode xOffset in xPatch.ChildNodes)
                                parse_offsets(patch.offsets, xOffset.InnerText);
                        }

						def.patches.Add(patch);
					}

					m_settings.Add(def);
				}
			}
			catch (Exception ex)
			{
				MessageBox.Show(this, "Could not load settings.xml:\n" + ex.Message + ex.StackTrace, "Error");
			}
		}

		/// <summary>
		/// "0x100-0x104" adds Offset 0x100 with Offset2 0x104. "0x100" adds Offset 0x100 with
		/// Offset2 0.
		/// </summary>
		private void parse_offsets(List<FileOffset> patchOffsets, string offsetText)
		{
			string trimmed = offsetText.Trim();
			string[] offsets = trimmed.Split(new char[] {'-'});

			if (offsets.Length == 1)
				patchOffsets.Add(new FileOffset(getNumber<Int32>(offsets[0]), 0));
			else
				patchOffsets.Add(new FileOffset(getNumber<Int32>(offsets[0]), getNumber<Int32>(offsets[1])));
		}

		/// <summary>
		/// An empty f means the user is prompted with the dialog. If a file is already loaded,
		/// answering No to the save prompt aborts the whole load. Answering Yes saves and unloads
		/// before the dialog, so cancelling the dialog then leaves nothing loaded.
		/// </summary>
		private void LoadFile(string f = "")
		{
			// File dialog
			var fileDialog = new OpenFileDialog();
			fileDialog.Title = FILE_DIALOG_TITLE;
			fileDialog.Filter = EXTENSION_FILTER;

			// If a file is already loaded - save then unload
			if (m_patchFile.isLoaded())
			{
				if (!SavePrompt())
					return;

				Save();
				m_patchFile.Unload();
			}

			// If nothing was supplied and OK wasn't clicked in the dialog box, exit.
			if (f.Length == 0 && fileDialog.ShowDialog() != DialogResult.OK)
				return;

			// Either a file was passed or the dialog returned OK.
			string fileName = f.Length != 0 ? f : fileDialog.FileName;
			if (!m_patchFile.Load(fileName))
			{
				MessageBox.Show(this, string.Format("An error occurred while trying to load the following file: \n\n{0}\n\nPlease make sure it's not running or isn't otherwise in use, and that we have permission to access it before trying again.", fileName), "Error", MessageBoxButtons.OK);
				return;
			}

			ReadData();
		}

		/// <summary>
		/// Definitions are tried in settings.xml order and the first match wins, so order decides
		/// between definitions that share a signature.
		/// </summary>
		private bool IdentifyFile()
		{
			foreach (var def in m_settings)
			{
				if (m_patchFile.Read<Int32>(def.signature_offset) == def.signature_value)
				{
					m_currentDefinition = def;
					return true;
				}
			}

			return false;
		}

		private void ReadData()
		{
			lvwData.Items.Clear();

			if (m_patchFile == null || !m_patchFile.isLoaded())
				return;

			// Some exes are copies of other exes, esp with kodun800.
			// Read a signature in the offset listed in settings.xml to determine this
			if (!IdentifyFile())
			{
				// could not identify file
				lblStatus.Text = "Unknown file. Please add a definition in settings.xml";
				// The unidentified file is unloaded, so later edits and saves have no file to act
				// on.
				m_patchFile.Unload();
				return;
			}

			lblStatus.Text = string.Format("Identified as {0}. Loaded {1} patches.", m_currentDefinition.name, m_currentDefinition.patches.Count);
			foreach (var patch in m_currentDefinition.patches)
			{
				// Produces text like "0x100-0x104; 0x200", which parseOffsets parses back when the
				// row is read or edited.
				string formatted_offsets = ""; // we can cope with multiple offsets (e.g. ship crashes)
				for (int o = 0; o < patch.offsets.Count; o++)
				{
					formatted_offsets += string.Format("0x{0:X}", patch.offsets[o].Offset);

					if (patch.offsets[o].Offset2 != 0)
						formatted_offsets += string.Format("-0x{0:X}", patch.offsets[o].Offset2);

					if (o != patch.offsets.Count - 1)
						formatted_offsets += "; ";
				}

				// Subitem indices are fixed: 0 value, 1 name, 2 type, 3 max length, 4 offsets, 5
				// modifier, 6 hex flag. ReadValue and lvwData_AfterLabelEdit depend on them.
				ListViewItem item = new ListViewItem(new String[]
				{
					"",
					patch.name,
					patch.type.ToLower(),
					patch.max_length.ToString(),
					formatted_offsets,
					patch.value_modifier,
					patch.display_hex.ToString(),
				});
				// item.Text is subitem 0, the Value column.
				item.Text = ReadValue(item);
				lvwData.Items.Add(item);
			}
		}

		// Reads a value from the patch file and formats it for display
		private string ReadValue(ListViewItem lvwItem)
		{
			// Only the first offset is read, since all offsets of a patch are written with the
			// same value.
			FileOffset[] offsets = parseOffsets(lvwItem.SubItems[4].Text);
			Int32 maxlen = Convert.ToInt32(lvwItem.SubItems[3].Text);
			string modifier = lvwItem.SubItems[5].Text;
			string type = lvwItem.SubItems[2].Text;
			// The hex flag is ignored for strings. "True" is how bool.ToString stored the flag in
			// ReadData.
			bool displayHex = (type != "string" && lvwItem.SubItems[6].Text == "True");

			if (offsets == null)
				return "";

			var offset = offsets[0];
			Type t = getType(type);
			try
			{
				if (type == "string")
					return m_patchFile.ReadString(offset.Offset, maxlen);

				if (t == null)
					return "";

				// Reads it as the type and then converts it to a long.
				long raw = 0;
				if (offset.Offset2 != 0)
					raw = m_patchFile.ReadLong(offset.Offset, offset.Offset2);
				else
					raw = Convert.ToInt64(typeof(Patch).GetMethod("Read").MakeGenericMethod(t).Invoke(m_patchFile, new object[] {offset.Offset}));

				// Reading reverses the modifier: a raw value of 500 with "*100" is shown as 5.
				long value = modifier.Length > 0 ? parseValue(raw, modifier, true) : raw;
				// Hex display shows the raw stored value, not the modified one.
				return !displayHex ? value.ToString() : string.Format("0x{0:X}", raw);
			}
			catch
			{
				// Any read failure shows an empty cell.
				return "";
			}
		}

		/// <summary>
		/// A single click starts editing the selected row's label, its Value column.
		/// </summary>
		private void lvwData_Click(object sender, EventArgs e)
		{
			// Ensure something is selected
			if (lvwData.SelectedItems.Count > 0)
				lvwData.SelectedItems[0].BeginEdit(); 
		}

		private void lvwData_AfterLabelEdit(object sender, LabelEditEventArgs e)
		{
			// A null Label means the edit was cancelled with no change.
			if (e.Label == null)
				return;

			bool success = false;
			var item = lvwData.Items[e.Item];
			var type = item.SubItems[2].Text;
			var length = Convert.ToInt32(item.SubItems[3].Text);
			var offsets = parseOffsets(item.SubItems[4].Text);
			bool displayHex = (type != "string" && item.SubItems[6].Text == "True");
			var write_type = getType(type);

			try
			{
				// Keeps the ListView from applying the typed text itself. The text is set
				// explicitly below only on success, so invalid input leaves the old value shown.
				e.CancelEdit = true;
				if (type == "string")
				{
					// A length of 0 skips the limit check.
					if (length > 0 && e.Label.Length > length)
					{
						MessageBox.Show(string.Format("Sorry, that string is too long - maximum string length is {0} characters, your string has {1}.", length, e.Label.Length));
						return;
					}

					foreach (var offset in offsets)
						m_patchFile.WriteString(offset.Offset, e.Label, length);

					lvwData.Items[e.Item].Text = e.Label;
					success = true;
				}
				else if (write_type != null)
				{
					// WriteNumber is generic over a runtime type, so it is found and invoked by
					// reflection.
					object value = this.GetType().GetMethod("WriteNumber").MakeGenericMethod(write_type).Invoke(this, new object[]
					{
						offsets,
						e.Label,
						lvwData.Items[e.Item].SubItems[5].Text
					});

					// Shows the number as the user typed it, before the modifier, in hex when
					// flagged.
					lvwData.Items[e.Item].Text = !displayHex ? value.ToString() : string.Format("0x{0:X}", value);
					success = true;
				}
				
				if (success)
					this.Text = m_title + " *";
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message);
				MessageBox.Show(ex.StackTrace);
			}

			// Also reached after an exception, or when the type is neither "string" nor a known
			// numeric type.
			if (!success)
				MessageBox.Show("Sorry, but your input was invalid for that type. Please try again.");
		}

		/// <summary>
		/// Returns true when there is nothing to save or the user answers Yes, and false only on
		/// No.
		/// </summary>
		private bool SavePrompt()
		{
			if (m_patchFile != null && m_patchFile.needsSaving())
			{
				DialogResult dialogResult = MessageBox.Show("Do you wish to save your changes? If you don't, you will lose them.", "Save?", MessageBoxButtons.YesNo);
				if (dialogResult == DialogResult.No)
					return false;
			}

			return true;
		}

		private void Save()
		{
			this.Text = m_title;
			m_patchFile.Save();
		}

		private void exitToolStripMenuItem_Click(object sender, EventArgs e)
		{
			if (SavePrompt())
				Save();

			Application.Exit();
		}

		/// <summary>
		/// The reading flag reverses each operation so that reads undo writes. With "*100", writing
		/// 5 stores 500 and reading 500 gives 5. Integer division means "/3" loses the remainder.
		/// The number after the first character is parsed as Int32. An unknown operator shows a
		/// message and returns the value unchanged.
		/// </summary>
		private long parseValue(long value, string modifier, bool reading = false)
		{
			if (modifier.Length == 0)
				return value;

			char modifier_type = modifier[0];
			Int32 modifier_value = Convert.ToInt32(modifier.Substring(1));

			switch (modifier_type)
			{
				case '*':
					if (!reading)
						value *= modifier_value;
					else
						value /= modifier_value;
					break;

				case '/':
					if (!reading)
						value /= modifier_value;
					else
						value *= modifier_value;
					break;

				case '+':
					if (!reading)
						value += modifier_value;
					else
						value -= modifier_value;
					break;

				case '-':
					if (!reading)
						value -= modifier_value;
					else
						value += modifier_value;
					break;

				default:
					MessageBox.Show(this, "Unknown modifier type '" + modifier_type + "', should be '*', '/', '+' or '-'.");
					break;
			}

			return value;
		}

		/// <summary>
		/// The inverse of the offset text built in ReadData: spaces are removed, ';' separates
		/// entries and '-' separates a pair.
		/// </summary>
		private FileOffset[] parseOffsets(string str)
		{
			// remove spaces
			str = str.Replace(" ", "");
			string[] offsets;

			offsets = str.Split(new char[] {';'});
			if (offsets.Length == 0)
				return null;

			var ret = new FileOffset[offsets.Length];
			for (int i = 0; i < offsets.Length; i++)
			{
				string[] two_offsets = offsets[i].Split(new char[] {'-'});
				ret[i].Offset = getNumber<Int32>(two_offsets[0]);
				if (two_offsets.Length > 1)
					ret[i].Offset2 = getNumber<Int32>(two_offsets[1]);
			}

			return ret;
		}

		/// <summary>
		/// Accepts "0x1F", "x1F", "&amp;H1F" and "H1F" as hex. For example, "x1F" becomes "0x1F",
		/// the prefix is dropped, and Convert.ToInt32("1F", 16) gives 31. The Convert method is
		/// chosen by name, "To" plus the type name. On failure default(T) is returned unless
		/// handle_exceptions is false, in which case the exception is rethrown.
		/// </summary>
		private T getNumber<T>(string str, bool handle_exceptions = true)
		{
			T value = default(T);
			try
			{
				// this is stupid, 0x0x223 is much quicker to type than 0xx223
				if (str.StartsWith("x"))
					str = "0" + str;
				// hex format is 0x1 - C# uses &H1
				else if (str.StartsWith("H"))
					str = "&" + str;

				object[] args; Type[] types;
				if (str.StartsWith("0x") || str.StartsWith("&H"))
				{
					// hex - string, 2 = hex format
					args = new object[] {str.Substring(2), 16};
					types = new Type[] {typeof(string), typeof(int)};
				}
				else
				{
					args = new object[] {str};
					types = new Type[] {typeof(string)};
				}

				value = (T)(typeof(Convert).GetMethod("To" + typeof(T).Name, types ).Invoke(null, args));
			}
			catch (Exception e)
			{
				if (!handle_exceptions)
					throw e;
			}

			return value;
		}

		// This function actually returns the *unprocessed* kind of entered by the user!
		// e.g. WriteNumber<float>(offsets, 1000, "*100") would return 1000.00000
		public object WriteNumber<T>(FileOffset[] offsets, string str, string modifier)
		{
			// Convert the number to the correct type
			object raw = getNumber<T>(str, false);
			// Converts the typed number to long, applies the modifier for writing, then converts
			// back to T through Convert. A result out of range for T throws, and the caller shows
			// the error.
			T value = (T)typeof(Convert).GetMethod("To" + typeof(T).Name, new Type[] {typeof(long)} ).Invoke(null, new object[] { parseValue(Convert.ToInt64(raw), modifier, false) });
			
			foreach (var offset in offsets)
			{
				// A single offset is written as T, and a pair is written through WriteLong.
				if (offset.Offset2 == 0)
					m_patchFile.Write<T>(offset.Offset, value);
				else
					m_patchFile.WriteLong(offset.Offset, offset.Offset2, Convert.ToInt64(value));
			}

			// return unmodified value
			return raw;
		}

		/// <summary>
		/// Returns null for a missing attribute, so callers can test for its presence.
		/// </summary>
		private string getNodeAttr(XmlNode node, string key)
		{
			if (node.Attributes.GetNamedItem(key) == null)
				return null;

			return node.Attributes[key].Value;
		}

		/// <summary>
		/// Short names are looked up first. Full framework names such as "System.Int32" are
		/// accepted in any case, which matters because ReadData lowercases the type. Null means not
		/// a numeric type.
		/// </summary>
		private Type getType(string type)
		{
			if (m_types.ContainsKey(type))
				return Type.GetType(m_types[type]);
			if (new List<string>(m_types.Values).Exists(v => v.Equals(type, StringComparison.OrdinalIgnoreCase)))
				return Type.GetType(type, false, true);

			return null;
		}

		#region form events
		/// <summary>
		/// Answering No closes without saving, because closing is never cancelled here.
		/// </summary>
		private void frmMain_FormClosing(object sender, FormClosingEventArgs e)
		{
			if (SavePrompt())
				Save();
		}

		private void supportcheckVersionToolStripMenuItem_Click(object sender, EventArgs e)
		{
			System.Diagnostics.Process.Start("http://www.jalrino.example/index.php/topic/172-1298-1310135120-ebenezerclient-editor/");
		}

		private void morePatchesToolStripMenuItem_Click(object sender, EventArgs e)
		{
			System.Diagnostics.Process.Start("http://www.jalrino.example/index.php/topic/3503-bytepatcher-100-simple-file-patcher-as-of-18122011/");
		}

		/// <summary>
		/// Only file drops get an effect, so other drag data is refused.
		/// </summary>
		private void lvwData_DragEnter(object sender, DragEventArgs e)
		{
			if (e.Data.GetDataPresent(DataFormats.FileDrop, false))
				e.Effect = DragDropEffects.All;
		}

		/// <summary>
		/// Only the first dropped file is loaded.
		/// </summary>
		private void lvwData_DragDrop(object sender, DragEventArgs e)
		{
			string[] fileList = (string[])e.Data.GetData(DataFormats.FileDrop);

			// Ensure at least one file was given
			if (fileList.Length > 0)
				LoadFile(fileList[0]);
		}
		#endregion
	}
}
