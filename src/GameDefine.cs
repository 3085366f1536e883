/*
 * Declares four enums naming purchase kinds, stats, ad-offer situations and talk kinds; nothing
 * here holds logic.
 */
using UnityEngine;
using JsonFx.Json;


public enum InAppPurchaseType
{
    /// <summary>
    /// As the first member, None is the default value of an unset InAppPurchaseType.
    /// </summary>
    None,
    Gold,
    Gold_1,
    Gold_2,

    Continue,
    Exp,
    Equip,

    Character,

    BloodSteal,

    CharacterPack1,
}

public enum Stat
{
    minatk,
    maxatk,
    hp,
    cri,
    cp,
    evs
}

public enum WatchAdSituationType
{
    None,
    GameOver,
    ChapterClear,
    Gold,
}

public enum TalkType
{
    Start,
    End,
    Boss,

    JinBossNotFight,
    JinBossFight,
    Ending,

    RaidStart,
    RaidEnd,
}
