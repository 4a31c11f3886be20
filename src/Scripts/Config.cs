/*
 * Builds the fixed table of race levels and holds it, with a few game-wide settings, in one shared
 * instance. The private constructor sets the scalar settings. mkGLevelGroups then assembles four
 * named groups of levels from nested calls to the short helpers v, lp, p and lb.
 * InitGLevelsExtraData then walks the finished table and gives each group and level its position
 * and a running reward number. That second pass has to follow the first, because it iterates the
 * list the first one produces.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Sealed, with a private constructor, so the only instance is the one the static field below
/// creates.
/// </summary>
public sealed class Config {

    /// <summary>
    /// The static initializer runs the constructor once, no later than the first read of Instance;
    /// every level and group is built at that moment and the same objects go to every caller
    /// afterwards.
    /// </summary>
    static readonly Config instance = new Config();

    string gameTitle;
    /// <summary>
    /// Ordered list of groups. A group's position here is the index that InitGLevelsExtraData
    /// writes into it and its levels, and GLevelGroupConf.GetPrev/GetNext index back into this same
    /// list.
    /// </summary>
    List<GLevelGroupConf> gLevelGroups;
    int playerHeliIndx;
    int totHeliColor;

    PlatformType currPlatform;
    string gameVersion;

    Config() {

        currPlatform = PlatformType.android;
        gameVersion = "1.4";

        totHeliColor = 10;
        playerHeliIndx = 0;

        gameTitle = "Helicopter Race";
        gLevelGroups = mkGLevelGroups();
        // Must come after the assignment above, since it iterates gLevelGroups; run earlier it
        // would meet a null list and throw.
        InitGLevelsExtraData();
    }

    /// <summary>
    /// The runtime initializes the static field once, so this getter needs no locking.
    /// </summary>
    public static Config Instance {
        get { return instance; }
    }

    public string GameTitle {
        get { return gameTitle; }
    }

    /// <summary>
    /// Returns the list object itself, not a copy, so callers and the group prev/next lookups all
    /// see the same entries.
    /// </summary>
    public List<GLevelGroupConf> GLevelGroups {
        get { return gLevelGroups; }
    }

    public int PlayerHeliIndx {
        get { return playerHeliIndx; }
    }

    public int TotHeliColor {
        get { return totHeliColor; }
    }

    public PlatformType CurrPlatform {
        get { return currPlatform; }
    }

    public string GameVersion {
        get { return gameVersion; }
    }

    /// <summary>
    /// Each level is a start position, a facing direction and an ordered list of path blocks, and
    /// each block pairs a type number with an optional list of building numbers. The order of the
    /// Add calls fixes both the level indices inside a group and the group indices: Earth 0, Mars
    /// 1, Venus 2, Eris 3.
    /// </summary>
    List<GLevelGroupConf> mkGLevelGroups() {

        List<GLevelGroupConf> rc = new List<GLevelGroupConf>();

        // Pointed at a new list before each group's first level, so no two groups share a level
        // list.
        List<GLevelConf> gLevels;

        //========== Earth ==========--

        gLevels = new List<GLevelConf>();

        // Every start position here has y = 3 and every direction has y = 0, so each level starts
        // at the same height and faces along the ground plane.
        gLevels.Add(new GLevelConf(v(-500, 3, 100), v(0, 0, 1),
          lp(p(0), //start
            p(2), p(2), p(2, lb(18)), p(2, lb(8, 12, 14)), p(2, lb(16)), p(2, lb(16, 16, 1)), 
            p(2, lb(8, 11, 11)), p(2, lb(1, 6)), p(2), p(2, lb(11, 10, 1)), p(2, lb(15, 12, 2)), 
            p(2, lb(0, 5, 0)), p(2, lb(8, 10, 2)), p(2, lb(9, 4)), p(2), p(2, lb(8, 18)), p(0, lb(16, 2, 1, 3, 2, 3)), 
            p(0, lb(12, 0, 6, 1, 9)), p(0, lb(3, 1, 5, 14, 5, 2)), p(0, lb(16, 17, 15, 0, 16)), 
            p(2, lb(16, 17, 1)), p(2), p(2, lb(12, 0, 9)), p(2), p(2, lb(0, 13, 2)), p(2, lb(3)), p(2, lb(2, 3)),
            p(2, lb(11, 8)), p(2, lb(6, 12)), p(2, lb(1, 15, 17)), p(2, lb(6)), p(2, lb(10)), p(2, lb(15, 9)), p(2), 
            p(2), p(2), p(5)//end
        ))); //--

        // Diagonal directions use 0.7071 for two components, which gives a length of about 1
        // (0.7071² + 0.7071² ≈ 1.0) pointing halfway between two axes, here between -x and +z.
        gLevels.Add(new GLevelConf(v(300, 3, 400), v(-0.7071, 0, 0.7071),
          lp(p(0), //start
            p(1), p(1), p(1), p(1, lb(1, 0, 16)), p(1, lb(12, 13, 7)),
            p(1, lb(11, 2)), p(1, lb(12)), p(1, lb(1)), p(1, lb(14)), p(1, lb(17, 5)),
            p(1, lb(7)), p(1, lb(14, 4, 16)), p(1), p(1, lb(10, 13)), p(1, lb(4)), p(1, lb(12)),
            p(0), p(3), p(0, lb(0, 7, 0, 6, 11, 12)), p(0, lb(11, 9, 17, 1, 7, 7)), p(4), p(0, lb(13, 3, 14, 3, 0)),
            p(1, lb(5, 13)), p(1, lb(18)), p(1), p(1, lb(8)), p(1, lb(14, 10, 10)), p(1, lb(5, 13, 2)),
            p(1, lb(14)), p(1), p(1, lb(16, 14, 11)), p(1, lb(2)), p(1, lb(1)), p(1, lb(13, 5)), p(1, lb(4, 5)), 
            p(1), p(1), p(1), p(0), p(5)//end
        ))); //--

        // lp keeps the argument order, so index 0 of the block list is the block marked start and
        // the last index is the block marked end.
        gLevels.Add(new GLevelConf(v(-300, 3, -400), v(-1, 0, 0),
          lp(p(0), //start
            p(2), p(2), p(2), p(2, lb(16)), p(2), p(2, lb(11, 14)), p(2), p(2),
            p(3), p(2, lb(0, 18, 1)), p(2, lb(18, 7, 17)), p(2), p(2, lb(7, 4, 18)), p(2), p(2, lb(15)),
            p(2, lb(17)), p(2, lb(12, 14)), p(0, lb(1, 10)), p(3), p(0, lb(4)),
            p(0, lb(1, 12, 8, 14, 5, 18)), p(4), p(0, lb(11)), p(2, lb(11, 18)), p(2, lb(11, 15, 10)),
            p(2, lb(1, 5, 9)), p(2), p(2, lb(4, 5)), p(2, lb(18)), p(2, lb(0)), p(2), p(4), p(2, lb(12, 1)), 
            p(2, lb(13)), p(2, lb(17, 11)), p(2), p(2, lb(7)), p(2, lb(3)), p(2), p(2), p(0), p(5)//end
        ))); //--

        // A building list may repeat a number, as lb(18, 2, 1, 13, 13) does below; lb keeps the
        // duplicate, so the block lists that type twice.
        gLevels.Add(new GLevelConf(v(-500, 3, 200), v(-0.7071, 0, -0.7071),
          lp(p(0), //start
            p(1), p(1), p(1, lb(0)), p(1), p(1, lb(18)), p(1, lb(2, 1, 16)), p(1, lb(14)),
            p(1, lb(5, 7, 9)), p(3), p(1, lb(10)), p(1, lb(8, 7, 7)), p(1, lb(11)), p(1, lb(8, 18, 2)),
            p(1, lb(15, 6, 12)), p(1, lb(5, 8, 2)), p(1, lb(3)), p(1), p(4), p(0, lb(9, 6)), p(0, lb(15, 6)),
            p(3), p(0, lb(3, 12)), p(4), p(0, lb(18, 2, 1, 13, 13)), p(1, lb(2, 16)), p(1), p(1, lb(9, 13)),
            p(3), p(1, lb(17, 10, 10)), p(1), p(1, lb(16, 6)), p(1, lb(13, 14, 6)), p(1, lb(1, 14, 10)), 
            p(4), p(1), p(1, lb(0)), p(1, lb(1)), p(1, lb(12)), p(1, lb(14, 1)), p(1), p(1), p(1), p(0), p(5)//end
        ))); //--
        
        // First group added, so it gets index 0; its four levels get rewards 0 to 3 and titles "0"
        // to "3" (see GLevelConf.Title).
        rc.Add(new GLevelGroupConf("Earth", gLevels));
        
        //========== Mars ==========--

        gLevels = new List<GLevelConf>();

        // From here on, each level opens with two or three type 0 blocks instead of one.
        gLevels.Add(new GLevelConf(v(500, 3, -250), v(0, 0, -1),
          lp(p(0), p(0), p(0), p(3), p(2, lb(1, 18, 9)), p(2, lb(0, 1, 0)), p(2, lb(8)), p(2, lb(7, 15)), 
            p(2, lb(15, 17, 11)), p(2, lb(12, 5, 15)), p(2, lb(16, 2, 18)), p(2, lb(17, 11)), p(3), 
            p(2, lb(16, 3, 10)), p(2), p(2, lb(6, 2)), p(2), p(2, lb(4)), p(2, lb(6)), p(2, lb(15, 8)), p(2), 
            p(3), p(2, lb(16)), p(2, lb(13, 0, 14)), p(2, lb(7)), p(2, lb(10, 3, 9)),
            p(1), p(1), p(1, lb(3, 15, 3)), p(1, lb(3, 1)), p(1, lb(18)), p(1, lb(12)), p(1, lb(16)), 
            p(1, lb(17, 7, 13)), p(2, lb(15)), p(2), p(2), p(2, lb(18, 17)), p(4), p(2, lb(12, 2)), 
            p(2, lb(18)), p(2, lb(2)), p(2, lb(13)), p(2), p(2, lb(18, 3, 3)), p(2, lb(2)),  
            p(2, lb(12, 1, 2)), p(4), p(2, lb(17)), p(2, lb(9, 12)), p(2, lb(3)), p(2), p(2), p(2),
            p(2, lb(1, 15, 5)), p(2, lb(14, 17)), p(4), p(0), p(0), p(0), p(5)
        )));

        gLevels.Add(new GLevelConf(v(-100, 3, -600), v(0.7071, 0, -0.7071),
          lp(p(0), p(0), p(0), p(3), p(1, lb(18, 3)), p(1, lb(4, 18, 6)), p(1, lb(6, 13)), p(1, lb(5, 17, 9)), 
            p(1, lb(15, 2)), p(1, lb(13)), p(1, lb(16, 6)), 
            p(3), p(1, lb(9, 14)), p(1, lb(12)), p(1, lb(8)), p(1, lb(3, 10, 11)), p(1), p(1, lb(7, 8, 17)), 
            p(1, lb(13, 2, 18)), p(3), p(1, lb(13)), p(1), p(1, lb(0)), p(1, lb(9)), p(1), p(1, lb(5)), p(4), 
            p(2, lb(18, 14, 4)), p(2, lb(5, 15)), p(2, lb(12, 18)), p(2, lb(15, 7)), p(2, lb(16, 10, 4)), p(2, lb(7)), 
            p(2), p(2, lb(5, 15)), p(3),
            p(1, lb(14, 8, 16)), p(1, lb(0, 18, 6)), p(1, lb(16, 15, 1)), p(1), p(1, lb(7, 3, 3)), p(1), p(4),
            p(1, lb(9)), p(1, lb(9, 15, 10)), p(1), p(1, lb(6)), p(1, lb(7, 1)), p(1, lb(9)), p(1, lb(13)), p(4),
            p(1, lb(3, 16, 5)), p(1, lb(15, 11, 0)), p(1), p(1, lb(13, 9, 5)), p(1, lb(4, 15, 18)),
            p(1), p(1, lb(0)), p(4), p(0), p(0), p(0), p(5)//end
        )));

        gLevels.Add(new GLevelConf(v(300, 3, 500), v(1, 0, 0),
          lp(p(0), p(0), p(0), p(3), p(2, lb(8, 18)), p(2, lb(2, 6, 16)), p(2, lb(10)), p(2, lb(10, 14)),
            p(3), p(2, lb(5, 2, 3)), p(2, lb(15)), p(2), p(2), p(3), p(2), p(2, lb(10)), p(2, lb(11)),
            p(2, lb(4)), p(4), p(2), p(2, lb(14, 18)), p(2, lb(17, 11)), p(2, lb(6, 1, 13)), 
            p(4), p(2, lb(11)), p(2, lb(8, 11)), p(2, lb(2, 6)), p(2, lb(1)), p(4),
            p(1, lb(2, 10)), p(1, lb(16, 3, 17)), p(1, lb(6, 4, 9)), p(1, lb(6, 18, 9)), p(1, lb(4)),
            p(1, lb(8)), p(1, lb(12)), p(1, lb(2)), p(3), p(2, lb(6, 11, 1)), p(2), p(2, lb(12)), p(2), p(3),
            p(2, lb(18, 6)), p(2, lb(15, 2, 2)), p(2, lb(18)), p(2), p(2, lb(9)), p(3), p(2), p(2), p(2, lb(5, 17)),
            p(4), p(2, lb(0)), p(2, lb(10)), p(2), p(2, lb(6, 16)), p(4), p(2, lb(0, 18)), p(2, lb(0)), p(2),
            p(2, lb(13, 14)), p(4), p(0), p(0), p(0), p(5)
        )));

        // Index 1; after Earth's four levels, its three levels get rewards 4, 5 and 6 and titles
        // "1", "2" and "3".
        rc.Add(new GLevelGroupConf("Mars", gLevels));
        
        //========== Venus ==========--

        gLevels = new List<GLevelConf>();

        gLevels.Add(new GLevelConf(v(600, 3, -200), v(0.7071, 0, 0.7071),
          lp(p(0), p(0), p(0), p(3), p(1, lb(15)), p(1, lb(7, 1, 16)),
            p(1, lb(9, 18, 7)), p(1, lb(6)), p(3), p(1, lb(3, 12)), p(1), p(1, lb(1, 11)), p(1), p(3), p(1),
            p(1, lb(8, 8)), p(1, lb(2, 1)), p(1, lb(14, 12, 3)), p(3), p(1, lb(9, 13, 14)), p(1, lb(3, 15)),
            p(1), p(1), p(3), p(1), p(1, lb(4, 11)), p(1, lb(0)), p(1, lb(1, 6, 8)), p(4),
            p(2), p(2, lb(0, 2, 2)), p(2, lb(11, 3, 15)), p(2, lb(8)), p(2), p(2, lb(16, 0)), p(2, lb(5, 16, 5)), 
            p(2, lb(13, 1)), p(3), p(1, lb(9, 11, 7)), p(1), p(1, lb(4, 18)), p(1, lb(6, 5, 9)), p(4), p(1, lb(4, 9, 9)),
            p(1, lb(12, 1)), p(1, lb(12, 15)), p(1, lb(8, 11, 14)), p(4), p(1, lb(12, 17, 11)), p(1), p(1, lb(3, 0, 6)),
            p(1, lb(4, 10)), p(4), p(1), p(1, lb(1, 1)), p(1, lb(10, 16)), p(1), p(4), p(1, lb(1, 4)),
            p(1, lb(12, 12)), p(1, lb(4, 7)), p(1, lb(2, 18, 1)), p(4), p(0), p(0), p(0), p(5)
        )));
        gLevels.Add(new GLevelConf(v(-500, 3, 100), v(0, 0, 1),
          lp(p(0), p(0), p(3), p(0, lb(17, 6, 14, 3, 9)), p(2, lb(15, 10)), p(3), p(2, lb(15)), p(2), p(2), 
            p(3), p(2, lb(17, 8, 2)), p(2, lb(3, 10)), p(2), p(3), p(2, lb(6, 1, 0)), p(2, lb(15, 7)), p(2, lb(8)), p(3), 
            p(2, lb(18)), p(2, lb(11, 16, 5)), p(2, lb(3, 8)), p(4), p(2, lb(7, 3, 6)), p(2), p(2, lb(3, 15, 5)), p(4), 
            p(2, lb(13)), p(2), p(2, lb(7, 13)),
            p(4), p(1, lb(15, 16)), p(1, lb(17, 15, 4)), p(1), p(1, lb(12)), p(1, lb(11, 15)), p(1, lb(8, 7, 13)), p(3),
            p(2, lb(2, 17)), p(2), p(2, lb(14, 0)), p(3), p(2, lb(17, 11, 14)), p(2), p(2, lb(9)), p(3), p(2, lb(13)), 
            p(2), p(2, lb(1)), p(4), p(2, lb(7, 4, 2)), p(2, lb(5)), p(2), p(4), p(2, lb(5)), p(2), p(4), p(2), p(2),
            p(4), p(2, lb(18, 3)), p(2, lb(11, 17)), p(4), p(2), p(0), p(5)
        )));

        gLevels.Add(new GLevelConf(v(200, 3, 600), v(-0.7071, 0, 0.7071),
          lp(p(0), p(0), p(3), p(1, lb(11, 6, 3)), p(1), p(3), p(1), p(1), p(3), p(1, lb(0, 16)),  p(1, lb(18, 7, 1)),
            p(3), p(1, lb(15)), p(1), p(3), p(1), p(1, lb(4, 1, 10)), p(1, lb(6, 5, 10)), p(4), p(1, lb(6, 0, 7)), 
            p(1, lb(5, 5, 1)), p(1), p(4), p(1, lb(12, 2)), p(1, lb(13)), p(1, lb(15, 16)), p(4),  p(1, lb(16, 12, 18)), 
            p(1), p(4), p(2), p(2, lb(18)), p(4), p(2, lb(14, 3)), p(2, lb(15, 11, 13)), p(3), p(2, lb(17, 4)), p(2), 
            p(3), p(1, lb(4, 10)), p(1, lb(11, 3, 3)), 
            p(3), p(1, lb(8, 16)), p(1), p(1), p(3), p(1, lb(6, 10)), p(1, lb(9, 13, 6)), p(1), p(3), p(1, lb(10, 15, 4)), 
            p(1), p(1, lb(5, 13)), p(4), p(1, lb(15, 4, 14)), p(1, lb(9)), p(4), p(1), p(1, lb(17)), 
            p(4), p(1, lb(18, 18, 6)), p(1, lb(3, 5, 6)), p(4), p(1, lb(6)), p(1), p(4), p(0), p(0), p(5)
        )));

        // Index 2; its three levels get rewards 7 to 9.
        rc.Add(new GLevelGroupConf("Venus", gLevels));

        //========== Eris ==========--

        gLevels = new List<GLevelConf>();

        gLevels.Add(new GLevelConf(v(-320, 3, -500), v(-1, 0, 0),
          lp(p(0), p(0), p(3), p(2, lb(12, 14)), p(2, lb(17, 4, 3)), p(2, lb(15)), p(3), p(2, lb(0)), p(2), 
            p(2), p(3), p(2, lb(5, 4, 0)), p(2, lb(17)), p(2, lb(14)), p(3), 
            p(2, lb(0, 18, 1)), p(2), p(2, lb(2)), p(3), p(2, lb(16, 0, 16)),
            p(2, lb(0, 8, 6)), p(2, lb(15, 7, 10)), p(3), p(2, lb(18, 4)), p(2, lb(5, 10, 10)), p(2, lb(10, 6)), p(3),
            p(0, lb(16, 8, 6, 4)), p(1), p(4), p(1), p(1, lb(2, 8)), p(1, lb(18, 10)), p(3),
            p(0), p(2, lb(16)), p(4), p(2, lb(1, 3)), p(2), p(0, lb(15, 6, 5)), p(4), p(2), p(2), p(2, lb(2)), p(4), p(2), 
            p(2, lb(0, 3, 8)), p(2, lb(10)), p(4), p(2, lb(10, 6, 2)), p(2), p(2, lb(17, 7, 15)), p(4), p(2), 
            p(2, lb(17, 15, 14)), p(2), p(4), p(2, lb(3)), p(2, lb(16)), p(2, lb(18, 17, 11)), p(4),
            p(0), p(0), p(0), p(5)
        )));

        gLevels.Add(new GLevelConf(v(-700, 3, 350), v(-0.7071, 0, -0.7071),
          lp(p(0), p(0), p(3), p(1, lb(2, 10)), p(1, lb(12, 8)), p(3), p(1), p(1, lb(16)), p(3), p(1, lb(7, 13, 5)), 
            p(1, lb(16, 10, 13)), p(3), p(1, lb(11, 7)), p(1, lb(12, 9)), p(3), p(1, lb(11, 17, 1)), p(1), p(3), p(1, lb(4)),
            p(1, lb(4, 5, 1)), p(3), p(1), p(1, lb(7)), p(4), p(1, lb(5, 8)), p(1, lb(6)), p(4), p(1, lb(12)), p(1, lb(4)), 
            p(4), p(2, lb(13, 14)), p(2, lb(2, 17)), p(4), p(2, lb(4)), p(3), p(2, lb(12)), p(0, lb(7, 14, 4, 16)), p(3), 
            p(1, lb(14, 14)), p(1), p(3), p(1), p(1, lb(3, 14)), p(3), p(1, lb(14, 3)), p(1, lb(7, 11)), p(4), p(1, lb(2)), 
            p(1, lb(3, 11)), p(4), p(1, lb(15)), p(1), p(4), p(1, lb(4, 0)), p(1, lb(4)), p(4), p(1, lb(16, 11)), p(1), p(4), 
            p(1, lb(1)), p(1), p(4), p(1, lb(11)), p(1), p(4), p(0), p(0), p(5)
        )));

        // Appended last, so it sits at index 2 of Eris and gets reward 12, the highest in the
        // table.
        gLevels.Add(new GLevelConf(v(600, 3, -100), v(0, 0, -1),
          lp(p(0), p(0), p(3), p(2, lb(3)), p(3), p(2, lb(10, 3, 9)), p(3), p(2, lb(5, 5)), p(3), p(2), p(3), 
            p(2, lb(8, 14, 14)), p(2, lb(10, 14, 15)), p(3), p(2, lb(16, 14)), p(2), p(3), p(2, lb(16)), p(2, lb(18, 9)),
            p(4), p(2, lb(11, 14)), p(2, lb(7, 2, 10)), p(4), p(2, lb(9, 16, 15)), p(2, lb(8, 13, 10)), p(4), p(2, lb(15)),
            p(4), p(2, lb(5, 9)), p(4), p(2, lb(0)), p(4), p(2, lb(13, 16, 1)), 
            p(4), p(1), p(3), p(1, lb(3)), p(3), p(1, lb(12, 16, 7)), p(3), p(1), p(3), p(2, lb(18)), p(2), p(3), p(2), 
            p(2, lb(9, 3)), p(3), p(2, lb(14, 10, 13)), p(2, lb(3, 16)), p(3), p(2, lb(16)), p(2, lb(14, 15)), p(4),
            p(2), p(2, lb(18, 7)), p(4), p(2, lb(12, 2)), p(2, lb(0)), p(4), p(2), p(4), p(2, lb(18, 5, 2)), p(4),
            p(2, lb(9, 2)), p(4), p(2, lb(16, 2, 14)), p(4), p(2), p(2), p(0), p(5)
        )));

        // Last group, index 3, which brings the table to 13 levels.
        rc.Add(new GLevelGroupConf("Eris", gLevels));

        // Group and level indices are not set yet, so every GlgInd still reads 0 until
        // InitGLevelsExtraData runs.
        return rc;
    }

    /// <summary>
    /// Copies the params array into a new list in the same order; with no arguments it returns an
    /// empty list, not null.
    /// </summary>
    List<PathBlockConf> lp(params PathBlockConf[] pathBlockParams) {

        List<PathBlockConf> rc = new List<PathBlockConf>();

        for (int i=0; i<pathBlockParams.Length; i++) {
            rc.Add(pathBlockParams[i]);
        }
        return rc;
    }
    
    /// <summary>
    /// Casts each int to BuildingType and keeps order and duplicates, so lb(16, 16, 1) gives three
    /// entries. An enum cast accepts any int, whether or not a named member has that value.
    /// </summary>
    List<BuildingType> lb(params int[] buildingParams) {

        List<BuildingType> rc = new List<BuildingType>();

        for (int i=0; i<buildingParams.Length; i++) {
            rc.Add((BuildingType)buildingParams[i]);
        }
        return rc;
    }

    /// <summary>
    /// Accepts double literals such as 0.7071 and narrows each one to float, the component type of
    /// Vector3.
    /// </summary>
    Vector3 v(double x, double y, double z) {
        return new Vector3((float)x, (float)y, (float)z);
    }

    /// <summary>
    /// Casts typeInt the same way lb does. Leaving out the list passes null, so a block written
    /// p(2) has null Buildings rather than an empty list, and readers must check for that.
    /// </summary>
    PathBlockConf p(int typeInt, List<BuildingType> buildings=null) {
        return new PathBlockConf((PathBlockType)typeInt, buildings);
    }
    
    /// <summary>
    /// Second pass over the finished table. Each group gets its index; each level gets its group
    /// index, its index inside the group, its parent group and a reward that counts across all
    /// groups. For example, the first Mars level comes after Earth's four, so it gets group 1,
    /// index 0 and reward 4.
    /// </summary>
    void InitGLevelsExtraData() {

        int gLevelGI, gLevelI, rewardScore;
        
        // Counts levels across all groups and is never reset, unlike gLevelI.
        rewardScore = 0;

        gLevelGI = 0;
        foreach (GLevelGroupConf gLevelG in gLevelGroups) {

            // Each level also receives gLevelG itself as its parent, which
            // GLevelConf.GetPrev/GetNext rely on.
            gLevelG.InitExtra(gLevelGI);

            // Reset for each group, so level indices restart at 0 in every group.
            gLevelI = 0;
            foreach(GLevelConf gLevel in gLevelG.GLevels) {
                gLevel.InitExtra(gLevelGI, gLevelI, gLevelG, rewardScore);
                rewardScore++;
                gLevelI++;
            }

            gLevelGI++;
        }
    }
}
