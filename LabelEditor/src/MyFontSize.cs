/*
 * Keeps a shared table of font sizes and a combo box that shows it, converting between a size in
 * points and a selected entry or typed text. The static constructor indexes each entry by its size
 * in tenths and builds a sorted list of distinct tenths, which NextSize and PrevSize step through
 * by binary search and GetSize uses for clamping. At most one custom size follows the fixed table.
 * Adding one rebuilds both indexes, and the static helpers then patch the items of the combo box
 * last stored in myFontSize.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Linq;
namespace LabelEditor
{
	public class MyFontSize : CommandComboBox
	{
		/// <summary>
		/// Every constructor stores its instance here; the static item helpers do nothing while it
		/// is null.
		/// </summary>
		public static MyFontSize myFontSize { get { return _myFontSize; } set { _myFontSize = value; } }
		private static MyFontSize _myFontSize = null;
		private static ArrayList _s_AllFontSize = null;
		/// <summary>
		/// Built lazily as a copy of s_FixedFontSizes so custom sizes can be appended without
		/// touching the fixed table.
		/// </summary>
		private static ArrayList s_AllFontSize
		{
			get
			{
				if (_s_AllFontSize == null)
				{
					_s_AllFontSize = new ArrayList();
					_s_AllFontSize.AddRange(s_FixedFontSizes);
				}
				return _s_AllFontSize;
			}
			set
			{
				_s_AllFontSize = value;
			}
		}
		/// <summary>
		/// Named sizes come first and numeric ones follow, so sizes such as 36, 14, 10.5 and 9
		/// occur twice, and lookups by size find the named entry.
		/// </summary>
		private static FontSizeDesc[] s_FixedFontSizes = new FontSizeDesc[]{	new FontSizeDesc(54, "特号"), new FontSizeDesc(42, "初号"), new FontSizeDesc(36, "小初"), 
			new FontSizeDesc(15.5, "一号"), new FontSizeDesc(14, "小一"), new FontSizeDesc(11.5, "二号"), 
			new FontSizeDesc(10.5, "小二"), new FontSizeDesc(10, "三号"), new FontSizeDesc(9.5, "小三"), 
			new FontSizeDesc(9, "四号"), new FontSizeDesc(8.5, "小四"), new FontSizeDesc(8, "五号"), 
			new FontSizeDesc(7.5, "小五"), new FontSizeDesc(7, "六号"), new FontSizeDesc(6.5, "小六"), 
			new FontSizeDesc(6, "七号"), new FontSizeDesc(4.5, "八号"), new FontSizeDesc(4, "4"), 
			new FontSizeDesc(5, "5"), new FontSizeDesc(6, "6"), new FontSizeDesc(7, "7"), 
			new FontSizeDesc(7.5, "7.5"), new FontSizeDesc(8, "8"), new FontSizeDesc(9, "9"), 
			new FontSizeDesc(10, "10"), new FontSizeDesc(10.5, "10.5"), new FontSizeDesc(11, "11"), 
			new FontSizeDesc(12, "12"), new FontSizeDesc(14, "14"), new FontSizeDesc(16, "16"), 
			new FontSizeDesc(18, "18"), new FontSizeDesc(20, "20"), new FontSizeDesc(22, "22"), 
			new FontSizeDesc(24, "24"), new FontSizeDesc(26, "26"), new FontSizeDesc(28, "28"), 
			new FontSizeDesc(30, "30"), new FontSizeDesc(32, "32"), new FontSizeDesc(36, "36"), 
			new FontSizeDesc(40, "40"), new FontSizeDesc(44, "44"), new FontSizeDesc(48, "48"), 
			new FontSizeDesc(50, "50"), new FontSizeDesc(52, "52"), new FontSizeDesc(56, "56"), 
			new FontSizeDesc(60, "60"), new FontSizeDesc(64, "64"), new FontSizeDesc(68, "68"), 
			new FontSizeDesc(70, "70"), new FontSizeDesc(72, "72"), new FontSizeDesc(76, "76"), 
			new FontSizeDesc(80, "80"), new FontSizeDesc(84, "84"), new FontSizeDesc(88, "88"), 
			new FontSizeDesc(92, "92"), new FontSizeDesc(96, "96"), new FontSizeDesc(100, "100"), 
			new FontSizeDesc(110, "110"), new FontSizeDesc(120, "120"), new FontSizeDesc(130, "130"), 
			new FontSizeDesc(140, "140"), new FontSizeDesc(150, "150"), new FontSizeDesc(160, "160"), 
			new FontSizeDesc(170, "170"), new FontSizeDesc(180, "180"), new FontSizeDesc(190, "190"), 
			new FontSizeDesc(200, "200"), new FontSizeDesc(210, "210"), new FontSizeDesc(220, "220"), 
			new FontSizeDesc(230, "230"), new FontSizeDesc(240, "240"), new FontSizeDesc(250, "250"), 
			new FontSizeDesc(260, "260"), new FontSizeDesc(270, "270"), new FontSizeDesc(280, "280"), 
			new FontSizeDesc(290, "290"), new FontSizeDesc(300, "300"), new FontSizeDesc(310, "310"), 
			new FontSizeDesc(320, "320"), new FontSizeDesc(330, "330"), new FontSizeDesc(340, "340"), 
			new FontSizeDesc(350, "350"), new FontSizeDesc(360, "360"), new FontSizeDesc(370, "370"), 
			new FontSizeDesc(380, "380"), new FontSizeDesc(390, "390"), new FontSizeDesc(400, "400"), 
			new FontSizeDesc(410, "410"), new FontSizeDesc(420, "420"), new FontSizeDesc(430, "430"), 
			new FontSizeDesc(440, "440"), new FontSizeDesc(450, "450"), new FontSizeDesc(460, "460"), 
			new FontSizeDesc(470, "470"), new FontSizeDesc(480, "480"), new FontSizeDesc(490, "490"), 
			new FontSizeDesc(500, "500"), new FontSizeDesc(510, "510"), new FontSizeDesc(520, "520"), 
			new FontSizeDesc(530, "530"), new FontSizeDesc(540, "540"), new FontSizeDesc(550, "550"), 
			new FontSizeDesc(560, "560"), new FontSizeDesc(570, "570"), new FontSizeDesc(580, "580"), 
			new FontSizeDesc(590, "590"), new FontSizeDesc(600, "600"), new FontSizeDesc(610, "610"), 
			new FontSizeDesc(620, "620"), new FontSizeDesc(630, "630"), new FontSizeDesc(640, "640"), 
			new FontSizeDesc(650, "650"), new FontSizeDesc(660, "660"), new FontSizeDesc(670, "670"), 
			new FontSizeDesc(680, "680"), new FontSizeDesc(690, "690"), new FontSizeDesc(700, "700"), 
			new FontSizeDesc(710, "710"), new FontSizeDesc(720, "720"), new FontSizeDesc(730, "730"), 
			new FontSizeDesc(740, "740"), new FontSizeDesc(750, "750"), new FontSizeDesc(760, "760"), 
			new FontSizeDesc(770, "770"), new FontSizeDesc(780, "780"), new FontSizeDesc(790, "790"), 
			new FontSizeDesc(800, "800")
		};

		/// <summary>
		/// Maps size × 10, rounded half up, to the position of the first entry of that size in
		/// s_AllFontSize, which matches the item index in a combo box filled from that list.
		/// </summary>
		private static Dictionary<int, int> s_FontSize10ToIndex = null;
		/// <summary>
		/// Distinct size × 10 values in ascending order; its two ends give s_MinFontSize 4 and
		/// s_MaxFontSize 800.
		/// </summary>
		private static int[] s_FontSizeSortList = null;

		public static double s_MinFontSize { get; protected set; }
		public static double s_MaxFontSize { get; protected set; }

		public double Size
		{
			get
			{
				double size = 0.0;
				if (GetSize(ref size))
				{
					return size;
				}
				return 12;
			}
			set
			{
				// Example: 12.34 gives 123, and 10.46 gives 105, which selects the first 10.5
				// entry.
				int size10 = (int)(value * 10 + 0.5);
				if (s_FontSize10ToIndex.ContainsKey(size10))
				{
					SelectedIndex = s_FontSize10ToIndex[size10];
				}
				else
				{
					// A size missing from the table clears the selection and shows as text: 13
					// becomes "13" and 12.3 becomes "12.3".
					SelectedIndex = -1;
					if ((size10 % 10) == 0)
						Text = string.Format("{0}", (size10 / 10));
					else
						Text = string.Format("{0}.{1}", (size10 / 10), (size10 % 10));
				}
			}
		}

		/// <summary>
		/// _index advances for every entry, duplicates included, so stored positions stay aligned
		/// with s_AllFontSize; this must run again whenever that list changes.
		/// </summary>
		private static void setMyFontSize()
		{
			s_FontSize10ToIndex = new Dictionary<int, int>();
			ArrayList sortList = new ArrayList();
			int _index = 0;
			for (int i = 0; i < s_AllFontSize.Count; i++)
			{
				int size10 = (int)(((FontSizeDesc)s_AllFontSize[i]).Size * 10 + 0.5);
				if (!s_FontSize10ToIndex.ContainsKey(size10))
				{
					s_FontSize10ToIndex[size10] = _index;
					sortList.Add(size10);
				}
				_index++;
			}
			sortList.Sort();
			s_FontSizeSortList = (int[])sortList.ToArray(typeof(int));
			s_MinFontSize = s_FontSizeSortList[0] / 10.0;
			s_MaxFontSize = s_FontSizeSortList[s_FontSizeSortList.Count() - 1] / 10.0;
		}

		static MyFontSize()
		{
			setMyFontSize();
		}

		public static FontSizeDesc AddFontSizeIsNotHave(double fontSize)
		{
			if (IsHaveFontSize(fontSize))
			{
				return null;
			}
			// The "f0" label rounds to a whole number, so 13.6 shows as "14".
			FontSizeDesc desc = new FontSizeDesc(fontSize, fontSize.ToString("f0"));
			// Entries past the fixed table are dropped first, so only one custom size exists at a
			// time.
			for (int iIndex = s_AllFontSize.Count; iIndex > s_FixedFontSizes.Length; iIndex--)
			{
				s_AllFontSize.RemoveAt(iIndex - 1);
			}
			s_AllFontSize.Add(desc);
			setMyFontSize();
			return desc;
		}

		public static void AddFontSizeIsNotHaveForNullSize()
		{
			if (myFontSize != null)
			{
				int nIndex = s_FixedFontSizes.Length;
				string str = "";
				string strSplit = "";
				// Only items after the fixed table are scanned. An existing "-" entry is selected
				// and nothing else changes; otherwise each scanned position is recorded for
				// removal.
				while (nIndex < myFontSize.Items.Count)
				{
					if (myFontSize.Items[nIndex] is string)
					{
						if (myFontSize.Items[nIndex].ToString() == "-")
						{
							myFontSize.SelectedIndex = nIndex;
							return;
						}
					}
					str = str + strSplit + nIndex.ToString();
					strSplit = ",";
					nIndex++;
				}
				if(str != "")
				{
					string[] arrayStr = str.Split(',');
					foreach(string item in arrayStr)
					{
						int n_RemoveIndex = CommonLibrary.Comm.Conversion.ToInt(item, -1);
						if (n_RemoveIndex >= 0)
						{
							myFontSize.Items.RemoveAt(n_RemoveIndex);
						}
					}
				}
				// GetSize returns false while "-" is selected, so the Size getter then gives 12.
				myFontSize.Items.Insert(myFontSize.Items.Count, "-");
			}
		}

		public static void AddFontSizeIsNotHaveForInitialise(double fontSize)
		{
			if (myFontSize != null)
			{
				FontSizeDesc desc = AddFontSizeIsNotHave(fontSize);
				// Null means the size was already listed, so the items stay as they are.
				if (desc != null)
				{
					myFontSize.Items.Add(desc);
					string allRemove = "";
					string strSplit = "";
					// Positions are recorded from the end downwards, so removing them in that
					// order leaves the lower ones valid. Example with N fixed items: [old size at
					// N, "-" at N+1, new size at N+2] records N+1 then N, leaving the new size at
					// N.
					int iIndex = myFontSize.Items.Count;
					while (iIndex > s_FixedFontSizes.Length)
					{
						if (myFontSize.Items[iIndex - 1] is FontSizeDesc)
						{
							if(desc.Size != ((FontSizeDesc)myFontSize.Items[iIndex - 1]).Size)
							{
								allRemove = allRemove + strSplit + (iIndex - 1);
								strSplit = ",";
							}
						}
						else if (myFontSize.Items[iIndex - 1] is string)
						{
							if(myFontSize.Items[iIndex - 1].ToString() == "-")
							{
								allRemove = allRemove + strSplit + (iIndex - 1);
								strSplit = ",";
							}
						}
						iIndex--;
					}
					if(allRemove != "")
					{
						string[] arrayStr = allRemove.Split(',');
						foreach(string item in arrayStr)
						{
							int n_RemoveIndex = CommonLibrary.Comm.Conversion.ToInt(item, -1);
							if (n_RemoveIndex >= 0)
							{
								myFontSize.Items.RemoveAt(n_RemoveIndex);
							}
						}
					}
				}
			}
		}

		public static bool IsHaveFontSize(double fontSize)
		{
			for (int i = 0; i < s_AllFontSize.Count; i++)
			{
				// Uses exact double comparison, unlike the tenths used by the indexes.
				if (((FontSizeDesc)s_AllFontSize[i]).Size == fontSize)
				{
					return true;
				}
			}
			return false;
		}

		public MyFontSize()
		{
			foreach (FontSizeDesc desc in s_AllFontSize)
			{
				Items.Add(desc);
			}
			myFontSize = this;
			// The static constructor has already built s_FontSize10ToIndex, so this selects the
			// first 12 entry.
			Size = 12;
		}

		public static double NextSize(double size)
		{
			// A hit steps up one entry unless it is the last; a miss already points at the next
			// larger size. Example: 12 and 13 both give 14.
			if (FindFontSizeInSortList((int)(size*10.0 + 0.5), out int _index))
			{
				if (_index < s_FontSizeSortList.Count() - 1)
				{
					_index++;
				}
			}
			// A size above the largest listed one gives the largest listed size.
			_index = Math.Min(_index, s_FontSizeSortList.Count() - 1);
			return s_FontSizeSortList[_index] / 10.0;
		}

		public static double PrevSize(double size)
		{
			int _index;
			// Both a hit and a miss's insertion point sit one place above the next smaller size,
			// so one step down suits either. Example: 13 gives 12, anything above 800 gives 800,
			// and 4 or less gives 4.
			FindFontSizeInSortList((int)(size*10.0 + 0.5), out _index);
			if (_index > 0)
			{
				_index--;
			}
			return s_FontSizeSortList[_index] / 10.0;
		}

		/// <summary>
		/// On a miss, index is the count of entries below size10, from 0 up to and including Count.
		/// </summary>
		protected static bool FindFontSizeInSortList(int size10, out int index)
		{
			int lb = 0;
			int ub = s_FontSizeSortList.Count() - 1;

			while (lb <= ub)
			{
				int mid = lb + (ub - lb) / 2;
				if (s_FontSizeSortList[mid] == size10)
				{
					index = mid;
					return true;
				}
				else if (s_FontSizeSortList[mid] < size10)
				{
					lb = mid + 1;
				}
				else
				{
					ub = mid - 1;
				}
			}
			index = lb;
			return false;
		}

		public bool GetSize(ref double fontSize)
		{
			try
			{
				// A selected item that is not a size (the "-" entry) returns false; with no
				// selection the typed text is parsed below.
				if (SelectedItem != null && !(SelectedItem is FontSizeDesc)) return false;
				FontSizeDesc desc = SelectedItem as FontSizeDesc;
				if (desc == null)
				{
					if (!double.TryParse(Text, out fontSize))
					{
						return false;
					}
				}
				else
				{
					fontSize = desc.Size;
				}
				// Out-of-range values are clamped rather than rejected: typed "900" gives 800 and
				// "2" gives 4.
				if (fontSize < s_MinFontSize)
				{
					fontSize = s_MinFontSize;
				}
				else if (fontSize > s_MaxFontSize)
				{
					fontSize = s_MaxFontSize;
				}
				return true;
			}
			catch
			{
				return false;
			}

		}
		/// <summary>
		/// ToString returns Desc, so the combo box displays the label rather than the number.
		/// </summary>
		public class FontSizeDesc
		{
			public string Desc { get; protected set; }
			public double Size { get; protected set; }
			public FontSizeDesc(double size, string desc)
			{
				Size = size;
				Desc = desc;
			}
			public override string ToString()
			{
				return Desc;
			}
		}
	}
}
