/*
 * One path block: a block type plus a list of building types, which may be null.
 */
using System.Collections.Generic;

public class PathBlockConf {

    PathBlockType type;
    List<BuildingType> buildings;

    public PathBlockConf(PathBlockType type, List<BuildingType> buildings) {

        this.type = type;
        this.buildings = buildings;
    }

    public PathBlockType Type {
        get { return type; }
    }
    public List<BuildingType> Buildings {
        get { return buildings; }
    }
}
