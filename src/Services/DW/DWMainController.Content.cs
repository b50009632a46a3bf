/*
 * Sets up the first sheet of each class. StartSheet chooses a class's damage die, hit points,
 * load, two class move ids and kit, and passes them to NewSheet, which builds the player. Item,
 * Supply and EmptyItems shorten the kit entries. CreateASheetFor_as_ then names the sheet after
 * its owner and stores it.
 */
using ObmeRa.Shared.DW;

namespace VikingShared.DW;

/// <summary>
/// How a new sheet of each class starts: its die, hit points, load, class moves and kit.
/// </summary>
public partial class DWMainController
{
	/// <summary>
	/// Every kit item starts loaded. Weight defaults to 1, so Item("Laúd") weighs 1 and has an
	/// empty explanation.
	/// </summary>
	static EquipementItem Item(string name, int weight = 1, string explanation = "") =>
		new() { Name = name, Weight = weight, Explanation = explanation, IsLoaded = true };

	/// <summary>
	/// Uses starts at 0 and MaxUses holds the count, so Supply("Raciones", 3) gives 0 of 3.
	/// </summary>
	static EquipementItem Supply(string name, int uses) =>
		new() { Name = name, Uses = 0, MaxUses = uses, IsLoaded = true };

	/// <summary>
	/// Each row is a new object, so no two rows share state; a count of 0 gives an empty list.
	/// </summary>
	static List<EquipementItem> EmptyItems(int count) =>
		Enumerable.Range(0, count).Select(_ => new EquipementItem()).ToList();

	/// <summary>
	/// CurrentHP starts equal to MaxHP. The weapon and the armor each become a one-entry list, and
	/// the class moves are stored as ids, not as move objects. editableItems defaults to 2; Druid
	/// and the last arm of StartSheet pass 3.
	/// </summary>
	static DWPlayer NewSheet(DWClasses profession, DiceTypes damage, int maxHP, int maxLoad, DWMovementIDs[] movements,
		EquipementItem goodWeapon, EquipementItem armor, EquipementItem[] otherItems, EquipementItem things, EquipementItem moreThings, int editableItems = 2) => new()
	{
		Profession = profession,
		Damage = damage,
		MaxHP = maxHP,
		CurrentHP = maxHP,
		MaxLoad = maxLoad,
		ClassMovments = movements.ToList(),
		Equip = new()
		{
			GoodWeapons = new() { goodWeapon },
			ArmorItems = new() { armor },
			OtherItems = otherItems.ToList(),
			Things = things,
			MoreThings = moreThings,
			EditableItems = EmptyItems(editableItems)
		}
	};

	/// <summary>
	/// The discard arm catches every class value not named above, so a new enum value gets the last
	/// kit until it has its own arm. The Ranger's bow is built inline because it is an ammunition
	/// weapon with 0 of 2 uses. Example: Fighter gives d10 damage, 10 of 10 HP, load 12, and
	/// SignatureWeapon and Shatter.
	/// </summary>
	static DWPlayer StartSheet(DWClasses profession) => profession switch
	{
		DWClasses.Barbarian => NewSheet(profession, DiceTypes.d10, 8, 8, new[] { DWMovementIDs.Rage, DWMovementIDs.Appetite },
			Item("Hacha de guerra", 2, "cerca, +1 daño"), Item("Pieles curtidas", 1, "1 armadura"),
			new[] { Item("Collar de trofeos") }, Supply("Raciones", 3), Supply("Odre de vino", 2)),
		DWClasses.Bard => NewSheet(profession, DiceTypes.d6, 6, 9, new[] { DWMovementIDs.Song, DWMovementIDs.Repertoire },
			Item("Estoque", 1, "cerca, preciso"), Item("Jubón acolchado", 1, "1 armadura"),
			new[] { Item("Laúd"), Item("Ropa elegante") }, Supply("Raciones", 3), Supply("Tinta y pluma", 2)),
		DWClasses.Cleric => NewSheet(profession, DiceTypes.d6, 8, 10, new[] { DWMovementIDs.Prayer, DWMovementIDs.Domain },
			Item("Maza", 1, "cerca"), Item("Cota de anillas", 1, "1 armadura"),
			new[] { Item("Símbolo sagrado") }, Supply("Raciones", 3), Supply("Vendas", 3)),
		DWClasses.Druid => NewSheet(profession, DiceTypes.d6, 6, 6, new[] { DWMovementIDs.Shapeshift, DWMovementIDs.BornOf },
			Item("Bastón de espino", 1, "cerca, dos manos"), Item("Capa de hojas", 1, "1 armadura"),
			new[] { Item("Zurrón de hierbas") }, Supply("Bayas secas", 3), Supply("Ungüento", 2), 3),
		DWClasses.Ranger => NewSheet(profession, DiceTypes.d8, 8, 11, new[] { DWMovementIDs.Track, DWMovementIDs.Companion },
			new EquipementItem { Name = "Arco largo", Explanation = "lejos", IsLoaded = true, IsAmunitionWeapon = true, Uses = 0, MaxUses = 2 },
			Item("Cuero endurecido", 1, "1 armadura"),
			new[] { Item("Cuchillo de caza") }, Supply("Raciones", 3), Supply("Flechas de repuesto", 3)),
		DWClasses.Fighter => NewSheet(profession, DiceTypes.d10, 10, 12, new[] { DWMovementIDs.SignatureWeapon, DWMovementIDs.Shatter },
			Item("Espada larga", 1, "cerca, +1 daño"), Item("Cota de malla", 2, "2 armadura"),
			new[] { Item("Escudo", 2, "+1 armadura") }, Supply("Raciones", 3), Supply("Piedra de afilar", 2)),
		DWClasses.Wizard => NewSheet(profession, DiceTypes.d4, 4, 7, new[] { DWMovementIDs.Spellbook, DWMovementIDs.Cast },
			Item("Daga", 1, "mano"), Item("Túnica bordada", 1, "0 armadura"),
			new[] { Item("Libro de conjuros") }, Supply("Raciones", 3), Supply("Componentes", 4)),
		DWClasses.Paladin => NewSheet(profession, DiceTypes.d10, 10, 12, new[] { DWMovementIDs.Oath, DWMovementIDs.LayOnHands },
			Item("Mandoble", 2, "cerca, +1 daño"), Item("Armadura de placas", 2, "3 armadura"),
			new[] { Item("Estandarte") }, Supply("Raciones", 3), Supply("Agua bendita", 2)),
		DWClasses.Thief => NewSheet(profession, DiceTypes.d8, 6, 9, new[] { DWMovementIDs.Sneak, DWMovementIDs.Tools },
			Item("Puñales", 1, "mano, preciso"), Item("Cuero negro", 1, "1 armadura"),
			new[] { Item("Capa oscura") }, Supply("Raciones", 3), Supply("Dosis de veneno", 3)),
		_ => NewSheet(profession, DiceTypes.d4, 6, 14, new[] { DWMovementIDs.Burden, DWMovementIDs.Pack },
			Item("Cayado", 1, "cerca"), Item("Chaleco de lona", 1, "0 armadura"),
			new[] { Item("Mochila enorme"), Item("Pala") }, Supply("Raciones", 4), Supply("Antorchas", 4), 3)
	};
}
