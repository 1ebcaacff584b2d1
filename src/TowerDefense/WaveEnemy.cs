/*
 * A value-type record for enemies: a type range, count, health modifier and timing fields.
 */
using System;
namespace TowerDefense {
	struct WaveEnemy {
		public bool Random;
		public EnemyDef Start, End;
		public float HealthModifier;
		public int Count;
		public float Interval, Speed, StartDelay;
	}
} // namespace
