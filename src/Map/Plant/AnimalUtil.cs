namespace Jalmeria.Map.Plant
{
    /// <summary>
    /// Turn-end step for the living populations on the map.
    /// </summary>
    public static class AnimalUtil
    {
        /// <summary>
        /// Lets every entity with a reproduction behaviour try to reproduce. Works on a snapshot, so
        /// newborns wait for the next turn. Every fishing spot is then replenished.
        /// </summary>
        public static void ProcessNewTurn(LevelMap levelMap, int turn)
        {
            foreach (SimpleReproductionBehaviour individual in levelMap.ListMapEntitiesWithComponent<SimpleReproductionBehaviour>())
            {
                if (!individual.GetComponent<MapEntity>().MarkedForDestroy)
                {
                    individual.ReproduceIfPossible(levelMap);
                }
            }
            foreach (FishZone fishZone in levelMap.ListMapEntitiesWithComponent<FishZone>())
            {
                fishZone.Replenish(levelMap);
            }
        }
    }
}
