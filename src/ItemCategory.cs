/*
 * The kinds of store item. The numbers are the store data's "category" values.
 */
public enum ItemCategory
{
	Fish = 0,
	Plant = 1,
	Special = 2,
	Decoration = 3,
	Food = 4,
	Medicine = 5,
	Filtration = 6
}
