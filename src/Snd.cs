/// <summary>
/// The game's sounds. GameAudio indexes its slots and arrays by (int)Snd, so the values run from 0
/// with no gaps, in the order of GameAudio.slots.
/// </summary>
public enum Snd
{
    AmbForest, AmbLobby, AmbOuter, BoilerGive, BoilerIgnite, BonfireIgnite, Candle, Cobweb, CrackleLoop, CurtainFlap,
    Dash, Death, DripLandWater, DropHit, DropWater, FallLog, FallShelf, FallWardrobe, FanLoop, FanStop,
    GrowBig, GrowNormal, GrowSmall, Hatch, HissLoop, IceDrip, IceMelt, IceRefreeze, Jump, Methane,
    Pickup, Raft, Respawn, RopeBurn, Splash, UiClick, UiPause, WindBed, WindGust, WindWarning,
}
