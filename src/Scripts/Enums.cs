/// <summary>
/// Named states and kinds used across the game. Enum numbers follow declaration order, and
/// DataStorage saves AxisInpSrc as its number, so reordering that enum changes what saved settings
/// mean.
/// </summary>
public enum PlatformType { android, ios }

public enum PathBlockType { forward, left, right, up, down, end }

/// <summary>
/// Nineteen members, building_0 to building_18, the same names as the building samples the race
/// scenes build.
/// </summary>
public enum BuildingType {
    building_0, building_1, building_2, building_3, building_4,
    building_5, building_6, building_7, building_8, building_9,
    building_10, building_11, building_12, building_13, building_14,
    building_15, building_16, building_17, building_18
}

public enum HelicopterType { player, robot }

public enum RotorType { main, tail }

// Values are the scene names that Application.LoadLevel gets.
public enum SceneType { home, glevel_list, glevel, option, env_generator, all_level_envs }

public enum PlayState { wait, camera, start, fly }

public enum GlPopupType { none, pause, disqualify, explode, race_finish }

public enum TraingPopupType { none, how_work, calb_cycl_inp, coll_inp, cycl_inp, pedl_inp, vert_ind, hori_ind }

public enum GlPauseCallerType { popup, traing_popup }

public enum AxisInpSrc { autoSwitch, joystick, accelerometer, keyboard }

public enum EarnRdType { reward, from_friend }
