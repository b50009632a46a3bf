/*
 * Supplies the fixed character-creation choices for each class: two backgrounds and three
 * motivations, picked by a switch on the class. Both methods build new lists and new objects on
 * every call, so a sheet that keeps one and edits it changes nothing that a later caller gets. The
 * discard arm of each switch serves Bearer, the one class without its own arm, and it would also
 * serve any value cast outside the enum. The sheet page lists these in order and stores the chosen
 * Background object or motivation string on the sheet.
 */
namespace ObmeRa.Shared.DW;

/// <summary>
/// The backgrounds and motivations each class offers. Texts use DecodedString's markup: "*" opens
/// bold and "**" closes it.
/// </summary>
public partial class DWPlayer
{
	/// <summary>
	/// Copies the params questions into a list, so each background owns its own list. With no
	/// questions passed it would get an empty list, which ContentTests rejects because every
	/// background must have at least one question.
	/// </summary>
	static Background NewBackground(string title, string movements, params string[] questions) =>
		new() { Title = title, Movements = movements, InitialQuestions = questions.ToList() };

	/// <summary>
	/// Each Movements text opens its move's name with "*" and closes it with "**", and ContentTests
	/// checks every background for that closing mark. The sheet test indexes this list: the
	/// Ranger's entry 1, "Guía de montaña", is the one it picks, so reordering changes what such an
	/// index yields.
	/// </summary>
	public static List<Background> ProvideAvailableBackgrounds(DWClasses profession) => profession switch
	{
		DWClasses.Barbarian => new()
		{
			NewBackground("Hijo de la estepa", "*Viento en la espalda:** cuando cruzas terreno abierto, nadie te alcanza a pie.",
				"¿Qué tribu te dio por muerto?", "¿Quién del grupo te enseñó a comer con cubiertos?"),
			NewBackground("Campeón de foso", "*Público:** cuando luchas ante testigos, causas +1 de daño.",
				"¿Quién te compró la libertad?", "¿A quién del grupo derrotaste una vez en el foso?")
		},
		DWClasses.Bard => new()
		{
			NewBackground("Cronista", "*Memoria de tinta:** cuando recuerdas algo que leíste, añade un detalle útil.",
				"¿Qué libro prohibido copiaste?", "¿De quién del grupo escribes la historia?"),
			NewBackground("Trovador errante", "*Cara conocida:** en cada posada hay alguien que te debe una cena.",
				"¿Qué ciudad no puedes volver a pisar?", "¿Quién del grupo se sabe tu canción de memoria?")
		},
		DWClasses.Cleric => new()
		{
			NewBackground("Ermitaño", "*Silencio:** cuando rezas a solas una hora, recuperas 1d4 PG.",
				"¿Qué visión te sacó de la ermita?", "¿Quién del grupo duda de tu fe?"),
			NewBackground("Sacerdote de aldea", "*Rebaño:** la gente sencilla te da cobijo sin preguntar.",
				"¿Qué aldea dejaste sin pastor?", "¿A quién del grupo bautizaste?")
		},
		DWClasses.Druid => new()
		{
			NewBackground("Guardián del bosque", "*Sendas ocultas:** en el bosque siempre encuentras un camino.",
				"¿Qué árbol juraste proteger?", "¿Quién del grupo taló algo que no debía?"),
			NewBackground("Hijo de la marea", "*Agua salada:** puedes contener la respiración mucho más que nadie.",
				"¿Qué te prometió el mar?", "¿Quién del grupo te sacó del agua?")
		},
		DWClasses.Ranger => new()
		{
			NewBackground("Cazador de recompensas", "*Olfato:** cuando persigues a alguien con precio, sabes hacia dónde fue.",
				"¿A quién no lograste atrapar?", "¿Quién del grupo tuvo precio alguna vez?"),
			NewBackground("Guía de montaña", "*Pie firme:** no resbalas en roca ni en hielo.",
				"¿Qué paso nadie más conoce?", "¿A quién del grupo guiaste antes?")
		},
		DWClasses.Fighter => new()
		{
			NewBackground("Soldado licenciado", "*Disciplina:** cuando formas junto a otros, ellos ganan +1 armadura.",
				"¿Qué batalla perdió tu ejército?", "¿Quién del grupo sirvió contigo?"),
			NewBackground("Mercenario", "*Precio justo:** sabes cuánto vale cualquier arma a simple vista.",
				"¿Quién te pagó y luego te traicionó?", "¿Quién del grupo te debe una paga?")
		},
		DWClasses.Wizard => new()
		{
			NewBackground("Aprendiz fugado", "*Notas robadas:** conoces un conjuro que tu maestro guardaba.",
				"¿Por qué huiste de la torre?", "¿Quién del grupo te escondió?"),
			NewBackground("Erudito de academia", "*Biblioteca:** cuando consultas tus libros, el máster te da un dato cierto.",
				"¿Qué teoría tuya se burlaron?", "¿Quién del grupo te parece un buen sujeto de estudio?")
		},
		DWClasses.Paladin => new()
		{
			NewBackground("Caballero de orden", "*Estandarte:** los que te ven con él saben que no mientes.",
				"¿Qué orden te armó caballero?", "¿Quién del grupo necesita tu guía?"),
			NewBackground("Penitente", "*Expiación:** cuando recibes daño por otro, recuperas 1 PG.",
				"¿Qué falta intentas reparar?", "¿Quién del grupo conoce tu pecado?")
		},
		DWClasses.Thief => new()
		{
			NewBackground("Rata de ciudad", "*Tejados:** en una ciudad siempre tienes por dónde huir.",
				"¿Qué gremio te busca?", "¿A quién del grupo le robaste primero?"),
			NewBackground("Contrabandista", "*Doble fondo:** llevas escondida una cosa pequeña que nadie encuentra.",
				"¿Qué carga perdiste en la frontera?", "¿Quién del grupo compró tu mercancía?")
		},
		_ => new()
		{
			NewBackground("Mozo de cuadra", "*Buena mano:** cualquier animal de carga te obedece.",
				"¿A qué señor servías?", "¿A quién del grupo llevaste a hombros?"),
			NewBackground("Buhonero", "*Siempre algo:** una vez por sesión sacas de la mochila un objeto común que haga falta.",
				"¿Qué vendiste que no debías?", "¿Quién del grupo te debe dinero?")
		}
	};

	/// <summary>
	/// Each entry reads "Name: aim" and is stored whole as the sheet's Motivation, so editing a
	/// text here leaves earlier saved sheets with the old wording. ContentTests expects exactly
	/// three per class, and the sheet test expects the selector to list them in this order.
	/// </summary>
	public static List<string> ProvideAvailableMotivations(DWClasses profession) => profession switch
	{
		DWClasses.Barbarian => new() { "Gloria: que canten tu nombre", "Libertad: nadie te encadena", "Venganza: cobrar la deuda de sangre" },
		DWClasses.Bard => new() { "Fama: que todos oigan tu obra", "Verdad: contar lo que pasó", "Amor: encontrar a tu musa" },
		DWClasses.Cleric => new() { "Fe: llevar la palabra a los perdidos", "Caridad: aliviar el dolor", "Celo: castigar al hereje" },
		DWClasses.Druid => new() { "Equilibrio: que nada crezca de más", "Refugio: proteger a los salvajes", "Cambio: que la ciudad vuelva al bosque" },
		DWClasses.Ranger => new() { "Caza: la presa más grande", "Camino: ver qué hay tras la colina", "Deber: guardar la frontera" },
		DWClasses.Fighter => new() { "Honor: no romper la palabra dada", "Oro: cobrar bien cada golpe", "Camaradas: nadie se queda atrás" },
		DWClasses.Wizard => new() { "Saber: descubrir un secreto antiguo", "Poder: que tu voluntad sea ley", "Curiosidad: probar lo que nadie probó" },
		DWClasses.Paladin => new() { "Justicia: el culpable paga", "Piedad: perdonar al vencido", "Gloria: que la orden crezca" },
		DWClasses.Thief => new() { "Codicia: el botín más grande", "Libertad: ninguna cerradura te retiene", "Familia: mantener a los tuyos" },
		_ => new() { "Lealtad: seguir a tu señor", "Paga: juntar para una granja", "Aventura: ver el mundo a hombros de otros" }
	};
}
