using System;

namespace Jalmeria
{
    /// <summary>
    /// Buildings shown together under one build tab group.
    /// </summary>
    [Serializable]
    public struct BuildingGroup
    {
        public string name;
        public Building.Building[] buildings;
    }
}
