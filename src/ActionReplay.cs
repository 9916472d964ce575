using System;
using System.Text;
using System.Xml;
using System.IO;

namespace Pokemon_Mystery_Gift_Editor
{
    /// <summary>
    /// Builds cheat code listings for gifts (PGT) and cards (PCD) as XML or plain text. Each
    /// selected edition and region gets one game block, and a raw listing covers a single slot.
    /// </summary>
    public class ActionReplay
    {
        /// <summary>
        /// The name arrays line up index for index with their ID arrays and with their family's
        /// offset array. The index is the region value, so all three must keep nine entries in the
        /// same order.
        /// </summary>
        public static readonly string[] _Diamond = new string[] {
			"Pokemon Diamond (J)",
			"Pokemon Diamond (U)",
			"Pokemon Diamond (A)",
            "Pokemon Diamond (E)",
			"Pokemon Diamant (F)",
			"Pokemon Diamante (I)",
			"Pokemon Diamant (G)",
			"Pokemon Diamante (S)",
            "Pokemon Diaruga (K)"
		};
        /// <summary>
        /// An empty ID goes with a zero offset in the family's offset table. Here that is index 2
        /// of _DP_MemOffset.
        /// </summary>
        public static readonly string[] _Diamond_Id = new string[] {
			"ADAJ DA4869F7",
			"ADAE 636791C0",
			"",
            "ADAE B95D2CE5",
			"ADAF F23BEADC",
			"ADAI E553818E",
			"ADAD 162F372E",
			"ADAS F6A1F92F",
			"ADAK D56ECEF6"
		};
        public static readonly string[] _Pearl = new string[] {
			"Pokemon Pearl (J)",
			"Pokemon Pearl (U)",
			"Pokemon Pearl (A)",
            "Pokemon Pearl (E)",
			"Pokemon Perle (F)",
			"Pokemon Perla (I)",
			"Pokemon Perl (G)",
			"Pokemon Perla (S)",
            "Pokemon Pearlaia (K)"
		};
        public static readonly string[] _Pearl_Id = new string[] {
			"APAJ D245F56D",
			"APAE 31D0AFDE",
			"",
            "APAE EBEA12FB",
			"APAF C89A40B6",
			"APAI 8F21639A",
			"APAD AB50EC89",
			"APAS F5737DD4",
            "APAK 70453525"
		};
        public static readonly string[] _Platinum = new string[] {
			"Pokemon Platinum (J)",
			"Pokemon Platinum (U)",
			"Pokemon Platinum (A)",
			"Pokemon Platinum (E)",
			"Pokemon Platine (F)",
			"Pokemon Platino (I)",
			"Pokemon Platin (G)",
			"Pokemon Platino (S)",
            "Pokemon Pt Giratina (K)"
		};
        public static readonly string[] _Platinum_Id = new string[] {
			"CPUJ BC3EA632",
			"CPUE D074D1B3",
			"CPUE 3811DEF6",
			"CPUE 3B823103",
			"CPUF D8380D9F",
			"CPUI 520FFD73",
			"CPUD A73F8261",
			"CPUS F1E69344",
            "CPUK B13FC2CB"
		};
        public static readonly string[] _HeartGold = new string[] {
			"Pokemon HeartGold (J)",
			"Pokemon HeartGold (U)",
			"Pokemon HeartGold (A)",
            "Pokemon HeartGold (E)",
			"Pokemon Or HeartGold (F)",
			"Pokemon Oro HeartGold (I)",
			"Pokemon Goldende Edition HeartGold (G)",
			"Pokemon Oro HeartGold (S)",
            "Pokemon HeartGold (K)"
		};
        /// <summary>
        /// Index 2 is empty here as well, matching the zero at index 2 of _HGSS_MemOffset.
        /// </summary>
        public static readonly string[] _HeartGold_Id = new string[] {
			"IPKJ A587D7CD",
			"IPKE 4DFFBF91",
			"",
            "IPKE AD102382",
			"IPKF F16A1F7B",
			"IPKI 73F49A89",
			"IPKD 1CAB3FD9",
			"IPKS F88ADC52",
            "IPKK 650745AD"
		};
        public static readonly string[] _SoulSilver = new string[] {
			"Pokemon SoulSilver (J)",
			"Pokemon SoulSilver (U)",
			"Pokemon SoulSilver (A)",
            "Pokemon SoulSilver (E)",
			"Pokemon Argent SoulSilver (F)",
			"Pokemon Arcento SoulSilver (I)",
			"Pokemon Silberne Edition SoulSilver (G)",
			"Pokemon Plata SoulSilver (S)",
            "Pokemon SoulSilver (K)"
		};
        public static readonly string[] _SoulSilver_Id = new string[] {
			"IPGJ 7387AC7F",
			"IPGE 2D5118CA",
			"",
            "IPGE CDBE84D9",
			"IPGF E1041645",
			"IPGI 0DAA88EF",
			"IPGD E30FD415",
			"IPGS 1D38C3BC",
            "IPGK CE5CB206"
		};
        /// <summary>
        /// Diamond and Pearl share this table. A zero entry means no offset is known: GeneratedRAW
        /// refuses such an edition, and GeneratedXML and GeneratedTXT leave it out.
        /// </summary>
        public static readonly uint[] _DP_MemOffset = new uint[]
		{
			0x021C6588, // Japan
			0x021C4D28, // US
			0x00000000, // Unavailable
            0x021C4D28, // Europe
			0x021C4EA8, // France
			0x021C4E08, // Italy
			0x021C4E68, // Germany
			0x021C4EC8, // Spain
            0x021C2328, // Korea
		};
        /// <summary>
        /// Only index 8 is zero here, even though _Platinum_Id holds an ID at that index.
        /// </summary>
        public static readonly uint[] _Pt_MemOffset = new uint[]
		{
			0x02101140, // Japan
			0x02101D40, // US
			0x02101D40, // Australia
			0x02101D40, // Europe
			0x021BFCD0, // France
			0x021BFC50, // Italy
			0x02101EE0, // Germany
			0x021BFCF0, // Spain 
            0x00000000, // Unavailable
		};
        /// <summary>
        /// HeartGold and SoulSilver share this table, with zeros at indices 2 and 8.
        /// </summary>
        public static readonly uint[] _HGSS_MemOffset = new uint[]
		{
			0x02110DC0, // Japan
			0x02111880, // US
			0x00000000, // Unavailable
			0x02111880, // Europe
			0x021118A0, // France
			0x02111820, // Italy
			0x02111860, // Germany
			0x021118A0, // Spain
            0x00000000, // Unavailable
		};

        /// <summary>
        /// Creates a new Action Replay with codes for Mystery Gift save files
        /// </summary>
        /// <param name="pgts">The Mystery Gift Data that will be contained in the saveslots</param>
        /// <param name="pcds">The Pokemon Card Data that will be contained in the saveslots</param>
        /// <param name="selectedGames">All of the games that should be included in the saveslots</param>
        /// <param name="trigger">The trigger that will be used</param>
        public ActionReplay(PGT[] pgts, PCD[] pcds, bool[][] selectedGames, Enums.GameType[] customGameType, Enums.GameRegion[] customGameRegion, string[] customGameName, string[] customGameId, string trigger)
        {
            // Only this constructor sets SelectedGames and the custom arrays. The other two therefore
            // get "" from GeneratedXML and GeneratedTXT. Number stays 0, so slots count from 0.
            this.PGTs = pgts;
            this.PCDs = pcds;
            this.SelectedGames = selectedGames;
            this.CustomGameType = customGameType;
            this.CustomGameRegion = customGameRegion;
            this.CustomGameName = customGameName;
            this.CustomGameId = customGameId;
            this.Trigger = trigger;
        }
        /// <summary>
        /// Creates a new Action Replay with codes for Mystery Gift save files
        /// </summary>
        /// <param name="pgt">The Mystery Gift Data that will be contained in the saveslots</param>
        /// <param name="number">The Slot number used to undherstand wich Slot we should edit</param>
        /// <param name="game">All of the games that should be included in the saveslots</param>
        /// <param name="gameRegion">All of the game Regions that should be included in the saveslots</param>
        /// <param name="trigger">The trigger that will be used</param>
        public ActionReplay(PGT pgt, int number, Enums.Game game, Enums.GameRegion gameRegion, string trigger)
        {
            // PCDs keeps its three-slot default. GeneratedRAW depends on that, because a
            // one-element PGTs is what sends it down the gift branch.
            this.PGTs = new PGT[] { pgt };
            this.Number = number;
            this.Game = game;
            this.GameRegion = gameRegion;
            this.Trigger = trigger;
        }
        /// <summary>
        /// Creates a new Action Replay with codes for Mystery Gift save files
        /// </summary>
        /// <param name="pcd">The Pokemon Card Data that will be contained in the saveslots</param>
        /// <param name="number">The Slot number used to undherstand wich Slot we should edit</param>
        /// <param name="game">All of the games that should be included in the saveslots</param>
        /// <param name="gameRegion">All of the game Regions that should be included in the saveslots</param>
        /// <param name="trigger">The trigger that will be used</param>
        public ActionReplay(PCD pcd, int number, Enums.Game game, Enums.GameRegion gameRegion, string trigger)
        {
            // PGTs keeps its eight-slot default, so GeneratedRAW skips the gift branch and takes
            // the card branch.
            this.PCDs = new PCD[] { pcd };
            this.Number = number;
            this.Game = game;
            this.GameRegion = gameRegion;
            this.Trigger = trigger;
        }
        /// <summary>
        /// Shift added to every array index. The code slot is index + Number and the label shows
        /// index + Number + 1. With Number 2, the first entry is slot 2, labelled "Gift 3".
        /// </summary>
        public int Number;

        public PGT[] PGTs = new PGT[8]; // one PGT for each of the save files (mutually activable)
        public PCD[] PCDs = new PCD[3]; // one PCD for each of the save files (mutually activable)
        /// <summary>
        /// One row per built-in game, in the order Diamond, Pearl, Platinum, HeartGold, SoulSilver.
        /// Each row needs a flag per edition name, which is nine per row as the tables stand. Row 5
        /// holds a flag per custom game ID; unticked ones are left out like unticked editions.
        /// </summary>
        public bool[][] SelectedGames
        {
            get;
            set;
        }
        /// <summary>
        /// The four custom arrays are read in parallel by index. CustomGameName, CustomGameId and
        /// CustomGameRegion must hold at least as many entries as CustomGameType.
        /// </summary>
        public Enums.GameType[] CustomGameType
        {
            get;
            set;
        }
        public Enums.GameRegion[] CustomGameRegion
        {
            get;
            set;
        }
        public string[] CustomGameName
        {
            get;
            set;
        }
        public string[] CustomGameId
        {
            get;
            set;
        }
        public string Trigger
        {
            get;
            set;
        }
        public Enums.Game Game
        {
            get;
            set;
        }
        public Enums.GameRegion GameRegion
        {
            get;
            set;
        }
        /// <summary>
        /// Generates the XML code of the Action Replay
        /// </summary>
        public string GeneratedXML
        {
            get
            {
                if (this.SelectedGames == null)
                {
                    return "";
                }
                // When XmlWriter writes to a TextWriter, the declaration takes its encoding from
                // the writer, not from the settings. That is why the writer itself is built with
                // UTF-8.
                StringWriter sw = new StringWriterWithEncoding(Encoding.UTF8);
                XmlWriterSettings writerSettings = new XmlWriterSettings();
                writerSettings.Indent = true;
                writerSettings.Encoding = Encoding.UTF8;
                writerSettings.NewLineOnAttributes = true;
                XmlWriter writer = XmlWriter.Create(sw, writerSettings);
                writer.WriteStartDocument();
                writer.WriteStartElement("codelist");
                writer.WriteElementString("name", "Pokemon Mystery Gift Editor Created");
                // The case order must match the row order of SelectedGames. Diamond and Pearl share
                // one offset table, as do HeartGold and SoulSilver.
                for (int i = 0; i < 5; i++)
                {
                    string[] names = null;
                    string[] ids = null;
                    uint[] offsets = null;
                    Enums.GameType gameType = Enums.GameType.Unknown;
                    switch (i)
                    {
                        case 0: names = ActionReplay._Diamond; ids = ActionReplay._Diamond_Id; offsets = ActionReplay._DP_MemOffset; gameType = Enums.GameType.DiamondPearl; break;
                        case 1: names = ActionReplay._Pearl; ids = ActionReplay._Pearl_Id; offsets = ActionReplay._DP_MemOffset; gameType = Enums.GameType.DiamondPearl; break;
                        case 2: names = ActionReplay._Platinum; ids = ActionReplay._Platinum_Id; offsets = ActionReplay._Pt_MemOffset; gameType = Enums.GameType.Platinum; break;
                        case 3: names = ActionReplay._HeartGold; ids = ActionReplay._HeartGold_Id; offsets = ActionReplay._HGSS_MemOffset; gameType = Enums.GameType.HeartGoldSoulSilver; break;
                        case 4: names = ActionReplay._SoulSilver; ids = ActionReplay._SoulSilver_Id; offsets = ActionReplay._HGSS_MemOffset; gameType = Enums.GameType.HeartGoldSoulSilver; break;
                    }
                    int nonNamesCount = 0;
                    for (int ii = 0; ii < names.Length; ii++) // the number of languages
                    {
                        if (names[ii].Length == 0) // ignore "Unavailable" indexes
                        {
                            nonNamesCount++;
                        }
                        // Flags are indexed by position among non-empty names. Every name in the
                        // tables is non-empty, so that position equals ii. An edition with no known
                        // offset is left out, as GeneratedRAW refuses it.
                        if (!this.SelectedGames[i][ii - nonNamesCount] || names[ii].Length == 0 || offsets[ii] == 0x00000000)
                        {
                            continue;
                        }
                        writer.WriteStartElement("game");
                        writer.WriteElementString("name", names[ii]);
                        writer.WriteElementString("gameid", ids[ii]);
                        // Every gift and card is written. Active is handed to ARCode rather than
                        // used to skip an entry.
                        for (int iii = 0; iii < this.PGTs.Length; iii++)
                        {
                            writer.WriteStartElement("cheat");
                            writer.WriteElementString("name", "Gift " + (iii + 1 + this.Number) + ": " + this.PGTs[iii].Name);
                            writer.WriteElementString("codes", this.PGTs[iii].ARCode(gameType, offsets[ii], iii + this.Number, this.Trigger, this.PGTs[iii].Active));
                            writer.WriteEndElement();
                        }
                        for (int iii = 0; iii < this.PCDs.Length; iii++)
                        {
                            writer.WriteStartElement("cheat");
                            writer.WriteElementString("name", "Card " + (iii + 1 + this.Number) + ": " + this.PCDs[iii].Name);
                            writer.WriteElementString("codes", this.PCDs[iii].ARCode(gameType, offsets[ii], iii + this.Number, this.Trigger, this.PCDs[iii].Active));
                            writer.WriteEndElement();
                        }
                        writer.WriteEndElement();
                    }
                }
                // The region value indexes the offset table directly, so it must lie in 0..8. A
                // type outside the three families leaves the offset at 0.
                for (int i = 0; i < this.CustomGameType.Length; i++)
                {
                    if (!this.SelectedGames[5][i])
                    {
                        continue;
                    }
                    string name = this.CustomGameName[i];
                    string id = this.CustomGameId[i];
                    Enums.GameRegion region = this.CustomGameRegion[i];
                    uint offset = 0x00000000;
                    Enums.GameType gameType = this.CustomGameType[i];
                    switch (gameType)
                    {
                        case Enums.GameType.DiamondPearl: offset = ActionReplay._DP_MemOffset[(int)region]; break;
                        case Enums.GameType.Platinum: offset = ActionReplay._Pt_MemOffset[(int)region]; break;
                        case Enums.GameType.HeartGoldSoulSilver: offset = ActionReplay._HGSS_MemOffset[(int)region]; break;
                    }
                    writer.WriteStartElement("game");
                    writer.WriteElementString("name", name);
                    writer.WriteElementString("gameid", id);
                    for (int ii = 0; ii < this.PGTs.Length; ii++)
                    {
                        writer.WriteStartElement("cheat");
                        writer.WriteElementString("name", "Gift " + (ii + 1 + this.Number) + ": " + this.PGTs[ii].Name);
                        writer.WriteElementString("codes", this.PGTs[ii].ARCode(gameType, offset, ii + this.Number, this.Trigger, this.PGTs[ii].Active));
                        writer.WriteEndElement();
                    }
                    for (int ii = 0; ii < this.PCDs.Length; ii++)
                    {
                        writer.WriteStartElement("cheat");
                        writer.WriteElementString("name", "Card " + (ii + 1 + this.Number) + ": " + this.PCDs[ii].Name);
                        writer.WriteElementString("codes", this.PCDs[ii].ARCode(gameType, offset, ii + this.Number, this.Trigger, this.PCDs[ii].Active));
                        writer.WriteEndElement();
                    }
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
                // Close flushes the writer into sw. Reading sw before this point would miss the
                // end of the document.
                writer.Close();
                return sw.ToString();
            }
        }
        /// <summary>
        /// Generates the codes in the form of a text string
        /// </summary>
        public string GeneratedTXT
        {
            get
            {
                if (this.SelectedGames == null)
                {
                    return "";
                }
                // Text layout: a "!!!" line holds the edition name and a "!!" line its ID. Each
                // "::" line names a cheat and is followed by its code. Lines end in CRLF.
                string text = "";
                for (int i = 0; i < 5; i++)
                {
                    string[] names = null;
                    string[] ids = null;
                    uint[] offsets = null;
                    Enums.GameType gameType = Enums.GameType.Unknown;
                    switch (i)
                    {
                        case 0: names = ActionReplay._Diamond; ids = ActionReplay._Diamond_Id; offsets = ActionReplay._DP_MemOffset; gameType = Enums.GameType.DiamondPearl; break;
                        case 1: names = ActionReplay._Pearl; ids = ActionReplay._Pearl_Id; offsets = ActionReplay._DP_MemOffset; gameType = Enums.GameType.DiamondPearl; break;
                        case 2: names = ActionReplay._Platinum; ids = ActionReplay._Platinum_Id; offsets = ActionReplay._Pt_MemOffset; gameType = Enums.GameType.Platinum; break;
                        case 3: names = ActionReplay._HeartGold; ids = ActionReplay._HeartGold_Id; offsets = ActionReplay._HGSS_MemOffset; gameType = Enums.GameType.HeartGoldSoulSilver; break;
                        case 4: names = ActionReplay._SoulSilver; ids = ActionReplay._SoulSilver_Id; offsets = ActionReplay._HGSS_MemOffset; gameType = Enums.GameType.HeartGoldSoulSilver; break;
                    }
                    int nonNamesCount = 0;
                    for (int ii = 0; ii < names.Length; ii++) // the number of languages
                    {
                        if (names[ii].Length == 0) // ignore "Unavailable" indexes
                        {
                            nonNamesCount++;
                        }
                        if (!this.SelectedGames[i][ii - nonNamesCount] || names[ii].Length == 0 || offsets[ii] == 0x00000000)
                        {
                            continue;
                        }
                        text += "!!!" + names[ii] + "\r\n";
                        text += "!!" + ids[ii] + "\r\n\r\n";
                        for (int iii = 0; iii < this.PGTs.Length; iii++)
                        {
                            text += "::Gift " + (iii + 1 + this.Number) + ": " + this.PGTs[iii].Name + "\r\n";
                            text += this.PGTs[iii].ARCode(gameType, offsets[ii], iii + this.Number, this.Trigger, this.PGTs[iii].Active);
                            text += "\r\n\r\n";
                        }
                        for (int iii = 0; iii < this.PCDs.Length; iii++)
                        {
                            text += "::Card " + (iii + 1 + this.Number) + ": " + this.PCDs[iii].Name + "\r\n";
                            text += this.PCDs[iii].ARCode(gameType, offsets[ii], iii + this.Number, this.Trigger, this.PCDs[iii].Active);
                            text += "\r\n\r\n";
                        }
                        text += "\r\n";
                    }
                }
                // Custom entries follow the same rules as in GeneratedXML: parallel arrays, and
                // the region must lie in 0..8.
                for (int i = 0; i < this.CustomGameType.Length; i++)
                {
                    if (!this.SelectedGames[5][i])
                    {
                        continue;
                    }
                    string name = this.CustomGameName[i];
                    string id = this.CustomGameId[i];
                    Enums.GameRegion region = this.CustomGameRegion[i];
                    uint offset = 0x00000000;
                    Enums.GameType gameType = this.CustomGameType[i];
                    switch (gameType)
                    {
                        case Enums.GameType.DiamondPearl: offset = ActionReplay._DP_MemOffset[(int)region]; break;
                        case Enums.GameType.Platinum: offset = ActionReplay._Pt_MemOffset[(int)region]; break;
                        case Enums.GameType.HeartGoldSoulSilver: offset = ActionReplay._HGSS_MemOffset[(int)region]; break;
                    }
                    text += "!!!" + name + "\r\n";
                    text += "!!" + id + "\r\n\r\n";
                    for (int ii = 0; ii < this.PGTs.Length; ii++)
                    {
                        text += "::Gift " + (ii + 1 + this.Number) + ": " + this.PGTs[ii].Name + "\r\n";
                        text += this.PGTs[ii].ARCode(gameType, offset, ii + this.Number, this.Trigger, this.PGTs[ii].Active);
                        text += "\r\n\r\n";
                    }
                    for (int ii = 0; ii < this.PCDs.Length; ii++)
                    {
                        text += "::Card " + (ii + 1 + this.Number) + ": " + this.PCDs[ii].Name + "\r\n";
                        text += this.PCDs[ii].ARCode(gameType, offset, ii + this.Number, this.Trigger, this.PCDs[ii].Active);
                        text += "\r\n\r\n";
                    }
                    text += "\r\n";
                }
                return text;
            }
        }
        /// <summary>
        /// Generates a raw code for one saveslot
        /// Used for the "copy" function
        /// </summary>
        /// <returns>The code of one saveslot</returns>
        public string GeneratedRAW
        {
            get
            {
                // Game and GameRegion are set only by the single-slot constructors. After the
                // multi-edition constructor, Game keeps its default value.
                if (this.Game == Enums.Game.Unknown)
                {
                    return "Unsupported or unknown game";
                }
                string text = "";
                uint offset = 0x00000000;
                switch (this.Game)
                {
                    // The region value indexes both the name/ID tables and the family's offset
                    // table. A Game value outside these cases leaves the offset at 0.
                    case Enums.Game.Diamond: text += "!!!" + ActionReplay._Diamond[(int)this.GameRegion] + "\r\n!!" + ActionReplay._Diamond_Id[(int)this.GameRegion] + "\r\n\r\n"; offset = ActionReplay._DP_MemOffset[(int)this.GameRegion]; break;
                    case Enums.Game.Pearl: text += "!!!" + ActionReplay._Pearl[(int)this.GameRegion] + "\r\n!!" + ActionReplay._Pearl_Id[(int)this.GameRegion] + "\r\n\r\n"; offset = ActionReplay._DP_MemOffset[(int)this.GameRegion]; break;
                    case Enums.Game.Platinum: text += "!!!" + ActionReplay._Platinum[(int)this.GameRegion] + "\r\n!!" + ActionReplay._Platinum_Id[(int)this.GameRegion] + "\r\n\r\n"; offset = ActionReplay._Pt_MemOffset[(int)this.GameRegion]; break;
                    case Enums.Game.HeartGold: text += "!!!" + ActionReplay._HeartGold[(int)this.GameRegion] + "\r\n!!" + ActionReplay._HeartGold_Id[(int)this.GameRegion] + "\r\n\r\n"; offset = ActionReplay._HGSS_MemOffset[(int)this.GameRegion]; break;
                    case Enums.Game.SoulSilver: text += "!!!" + ActionReplay._SoulSilver[(int)this.GameRegion] + "\r\n!!" + ActionReplay._SoulSilver_Id[(int)this.GameRegion] + "\r\n\r\n"; offset = ActionReplay._HGSS_MemOffset[(int)this.GameRegion]; break;
                }
                // A zero offset marks an edition with no known address, for example Diamond or
                // HeartGold at index 2.
                if (offset == 0x00000000)
                {
                    return "Game is not supported at this time";
                }
                // The field defaults (8 gifts, 3 cards) mean a length of 1 only results from a
                // single-slot constructor.
                if (this.PGTs.Length == 1)
                {
                    text += "::Gift " + (this.Number + 1) + ": " + this.PGTs[0].Name + "\r\n";
                    // Here the slot is Number itself, one less than the number in the label.
                    text += this.PGTs[0].ARCode(Functions.ConvertGameToGameType(this.Game), offset, this.Number, this.Trigger, this.PGTs[0].Active);
                    return text;
                }
                else if (this.PCDs.Length == 1)
                {
                    text += "::Card " + (this.Number + 1) + ": " + this.PCDs[0].Name + "\r\n";
                    text += this.PCDs[0].ARCode(Functions.ConvertGameToGameType(this.Game), offset, this.Number, this.Trigger, this.PCDs[0].Active);
                    return text;
                }
                // Reached only when neither array has exactly one entry.
                return "";
            }
        }
    }
}
