/*
 * Draws one water tile on the map. It picks a water sprite from the saved height in steps of 10:
 * one sprite for shallow water, or a top sprite plus a deeper bottom sprite. It then adds
 * coast-wave objects along the sides where neighbouring cells hold no water, or an ice sprite
 * instead when the tile is snowy. On each of the four sides, the three neighbouring cells are
 * packed into a 3-bit mask, and that mask picks the wave object. ChangeWaterHeight stores a new
 * height and redraws at once.
 */
using Jalmeria.Attribute;
using System.Collections.Generic;
using UnityEngine;

namespace Jalmeria.Map.Renderer
{
    using Sprite = UnityEngine.Sprite;

    public class WaterRenderer : MapEntityRenderer
	{
		public Material waterMaterial;

		public Sprite[] oneBlockSprites;
		public Sprite[] twoBlocksBottomSprites;
		public Sprite greatHeightTopSprite;

		public bool enableCoastWaves = true;

		public GameObject coastWaveE;
		public GameObject coastWaveE_inv;
		public GameObject coastWaveN;
		public GameObject coastWaveN_inv;
		public GameObject coastWaveNE_E;
		public GameObject coastWaveNE_N;
		public GameObject coastWaveNW_N;
		public GameObject coastWaveNW_W;
		public GameObject coastWaveS;
		public GameObject coastWaveS_inv;
		public GameObject coastWaveSE_E;
		public GameObject coastWaveSE_S;
		public GameObject coastWaveSW_S;
		public GameObject coastWaveSW_W;
		public GameObject coastWaveW;
		public GameObject coastWaveW_inv;

		public Sprite[] iceSprites;
		[FieldToSave] public int iceSkinIndex;

		[FieldToSave] public int height;
		public int ICE_DY = 10;
		private const int WATER_Z_INDEX = 9;

		public override void OnInit ()
		{
			// The ice skin is chosen once at init; since iceSkinIndex is saved, the same skin can
			// be kept after a reload.
			iceSkinIndex = Random.Range (0, iceSprites.Length);
		}

		/// <summary>
		/// Each triple is ordered so that in GetWaterSituation the first entry weighs 4, the middle
		/// one 2 and the last one 1.
		/// </summary>
		private static readonly LevelMap.Direction[] N_SITUATION_DIRS = new LevelMap.Direction[] { LevelMap.Direction.NW, LevelMap.Direction.N, LevelMap.Direction.NE };
		private static readonly LevelMap.Direction[] S_SITUATION_DIRS = new LevelMap.Direction[] { LevelMap.Direction.SW, LevelMap.Direction.S, LevelMap.Direction.SE };
		private static readonly LevelMap.Direction[] E_SITUATION_DIRS = new LevelMap.Direction[] { LevelMap.Direction.NE, LevelMap.Direction.E, LevelMap.Direction.SE };
		private static readonly LevelMap.Direction[] W_SITUATION_DIRS = new LevelMap.Direction[] { LevelMap.Direction.NW, LevelMap.Direction.W, LevelMap.Direction.SW };

		protected override void AddSprites (LevelMap levelMap)
		{
            // Example with 5 one-block and 3 two-block sprites: height 35 gives step ceil(3.5) =
            // 4, which draws oneBlockSprites[3]; height 72 gives step 8, which exceeds 5 and so
            // takes the two-sprite branch.
            int heightStep = GetHeightStep(height);
            if (heightStep <= oneBlockSprites.Length) {
                AddSpriteFromSpriteRef (levelMap, oneBlockSprites [heightStep-1], height, WATER_Z_INDEX).material = waterMaterial;
            } else {
                AddSpriteFromSpriteRef (levelMap, greatHeightTopSprite, height, WATER_Z_INDEX).material = waterMaterial;
                // For step 8 the bottom index is min(3, 8 - 5) - 1 = 2, and that sprite sits 22
                // units below the top one.
                AddSpriteFromSpriteRef (levelMap, twoBlocksBottomSprites [Mathf.Min(twoBlocksBottomSprites.Length, heightStep - oneBlockSprites.Length) - 1], height - 22, WATER_Z_INDEX).material = waterMaterial;
            }

			// Snowy water shows ice instead of waves, so the two never overlap.
			if (enableCoastWaves && !snowy) {
				AddCoastWaves (levelMap);
			}

			if (snowy) {
				// The ice uses z index 10, above the water's 9, and is raised by ICE_DY.
				AddSpriteFromSpriteRef (levelMap, iceSprites [iceSkinIndex], height + ICE_DY, 10);
			}
		}

		private int GetHeightStep(int height){
            // Clamped to [1, total sprite count], so a height of 0 or less still gives step 1 and
            // very deep water uses the last sprite.
            return (int) Mathf.Max(1, Mathf.Min(oneBlockSprites.Length + twoBlocksBottomSprites.Length, Mathf.Ceil(height / 10.0f)));
		}

		public override Sprite GetPreviewSprite ()
		{
			return null;
		}

		public void ChangeWaterHeight (int newHeight)
		{
			height = newHeight;
			// Redraws straight away so the new depth shows without waiting for another update.
			UpdateRenderer (GetLevelMap ());
		}

		private void AddCoastWaves (LevelMap levelMap)
		{
			// Waves are drawn only when the water altitude here is 0.
			var waterAltitude = MapUtility.GetWaterAltitude (GetComponent<MapEntity> ().positionOnMap, levelMap);
			if (waterAltitude == 0) {
				List<GameObject> waves = new List<GameObject> ();
				// The mask encoding for N: 4 = NW dry, 2 = N dry, 1 = NE dry. For example, 1 or 3
				// picks the NE corner wave, 2 the inverted wave, 4 or 6 the NW corner, and 5 or 7
				// the straight wave.
				switch (GetWaterSituation (levelMap, LevelMap.Direction.N)) {
				case 0:
					break;
				case 1:
				case 3:
					waves.Add (coastWaveNE_N);
					break;
				case 2:
					waves.Add (coastWaveN_inv);
					break;
				case 4:
				case 6:
					waves.Add (coastWaveNW_N);
					break;
				case 5:
				case 7:
					waves.Add (coastWaveN);
					break;
				}

				switch (GetWaterSituation (levelMap, LevelMap.Direction.S)) {
				case 0:
					break;
				case 1:
				case 3:
					waves.Add (coastWaveSE_S);
					break;
				case 2:
					waves.Add (coastWaveS_inv);
					break;
				case 4:
				case 6:
					waves.Add (coastWaveSW_S);
					break;
				case 5:
				case 7:
					waves.Add (coastWaveS);
					break;
				}

				switch (GetWaterSituation (levelMap, LevelMap.Direction.E)) {
				case 0:
					break;
				case 1:
				case 3:
					waves.Add (coastWaveSE_E);
					break;
				case 2:
					waves.Add (coastWaveE_inv);
					break;
				case 4:
				case 6:
					waves.Add (coastWaveNE_E);
					break;
				case 5:
				case 7:
					waves.Add (coastWaveE);
					break;
				}

				switch (GetWaterSituation (levelMap, LevelMap.Direction.W)) {
				case 0:
					break;
				case 1:
				case 3:
					waves.Add (coastWaveSW_W);
					break;
				case 2:
					waves.Add (coastWaveW_inv);
					break;
				case 4:
				case 6:
					waves.Add (coastWaveNW_W);
					break;
				case 5:
				case 7:
					waves.Add (coastWaveW);
					break;
				}

				foreach (var w in waves) {
					// Unassigned wave slots are skipped, so a missing prefab only removes that
					// wave.
					if (w != null) {
						AddSpriteFromGameObject (levelMap, w, 10, height);
					}
				}
			}
		}

		private int GetWaterSituation (LevelMap levelMap, LevelMap.Direction dir)
		{
			// Any diagonal direction returns 0, which adds no wave.
			switch (dir) {
			case LevelMap.Direction.N:
				return GetWaterSituation (levelMap, N_SITUATION_DIRS);
			case LevelMap.Direction.S:
				return GetWaterSituation (levelMap, S_SITUATION_DIRS);
			case LevelMap.Direction.E:
				return GetWaterSituation (levelMap, E_SITUATION_DIRS);
			case LevelMap.Direction.W:
				return GetWaterSituation (levelMap, W_SITUATION_DIRS);
			default:
				return 0;
			}
		}

		private int GetWaterSituation (LevelMap levelMap, LevelMap.Direction[] dirs)
		{
			// Example: NW dry, N wet, NE dry gives 4 + 0 + 1 = 5.
			return HasNoWater (levelMap, dirs [0]) * 4 + HasNoWater (levelMap, dirs [1]) * 2 + HasNoWater (levelMap, dirs [2])*1;
		}

		private int HasNoWater (LevelMap levelMap, LevelMap.Direction dir)
		{
			var currPos = MapEntity.positionOnMap + LevelMap.DirectionToVector (dir);
			bool cellExists = levelMap.CellExists (currPos);
			// A neighbour off the map counts as water (0), so no wave faces the map edge; only an
			// existing cell with no water height returns 1.
			if (!cellExists || (cellExists && MapUtility.GetWaterHeight (currPos, levelMap) > 0))
				return 0;
			return 1;
		}

		public override bool HasSnowyVersion (LevelMap levelMap, List<MapEntity> ignoreEntities = null)
		{
			Vector2I pos = GetComponent<MapEntity> ().positionOnMap;
			// A snowy version exists only for water at altitude 0 with no Building on the same
			// cell.
			return MapUtility.GetWaterAltitude (pos, levelMap) == 0
				&& levelMap.GetEntityComponentAtPos<Building.Building> (pos) == null;
		}
	}
}
