using System;

namespace Pokemon_Mystery_Gift_Editor.Enums
{
    /// <summary>
    /// The game family of a save file. ARDSExport stores the combo index plus one.
    /// </summary>
    public enum GameType
    {
        Unknown = 0,
        DiamondPearl = 1,
        Platinum = 2,
        HeartGoldSoulSilver = 3,
        BlackWhite = 4
    }

    /// <summary>
    /// A single edition. The preview casts its combo index plus one.
    /// </summary>
    public enum Game
    {
        Unknown = 0,
        Diamond = 1,
        Pearl = 2,
        Platinum = 3,
        HeartGold = 4,
        SoulSilver = 5
    }

    /// <summary>
    /// The value indexes ActionReplay's name, ID and offset tables, so the order must match them.
    /// </summary>
    public enum GameRegion
    {
        Japan = 0,
        NorthAmerica = 1,
        Australia = 2,
        Europe = 3,
        France = 4,
        Italy = 5,
        Germany = 6,
        Spain = 7,
        Korea = 8
    }

    /// <summary>
    /// The language of a save file. NAUKAU stands for the English-language games.
    /// </summary>
    public enum GameCountry
    {
        Unknown = 0,
        JP,
        NAUKAU,
        FR,
        IT,
        DE,
        ES,
        KO
    }

    /// <summary>
    /// Generation 4 gift type numbers as stored at offset 0 of a gift.
    /// </summary>
    public enum GiftType
    {
        None = 0,
        Pokémon = 1,
        PokémonEgg = 2,
        Item = 3,
        Rule = 4,
        Seal = 5,
        Accessory = 6,
        ManaphyEgg = 7,
        MemberCard = 8,
        OaksLetter = 9,
        AzureFlute = 10,
        PoketchApp = 11,
        SecretKey = 12,
        BP = 13,
        PokewalkerCourse = 14
    }

    /// <summary>
    /// The editions that may receive a wonder card again, as the bit field at 0x14C of a card.
    /// </summary>
    [Flags]
    public enum RedistributionGame
    {
        None = 0,
        HeartGold = 0x80,
        SoulSilver = 0x100,
        Diamond = 0x400,
        Pearl = 0x800,
        Platinum = 0x1000
    }

    /// <summary>
    /// The natures in game order, so PID % 25 is the value.
    /// </summary>
    public enum PokemonNature
    {
        Hardy, Lonely, Brave, Adamant, Naughty, Bold, Docile, Relaxed, Impish, Lax, Timid, Hasty, Serious,
        Jolly, Naive, Modest, Mild, Quiet, Bashful, Rash, Calm, Gentle, Sassy, Careful, Quirky
    }

    /// <summary>
    /// No flag set means genderless.
    /// </summary>
    [Flags]
    public enum Gender
    {
        Genderless = 0,
        Male = 1,
        Female = 2
    }

    /// <summary>
    /// The growth rates, numbered as the columns of data/experience.tsv.
    /// </summary>
    public enum ExpType
    {
        MediumFast = 0,
        Erratic = 1,
        Fluctuating = 2,
        MediumSlow = 3,
        Fast = 4,
        Slow = 5
    }
}
