/*
 * The growth stages of a plant, from the seed to the grown plant.
 */
public enum PlantStates
{
	Seed,
	Small,
	Medium,
	Grown
}
