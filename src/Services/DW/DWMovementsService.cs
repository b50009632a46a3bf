/*
 * Builds the game's move catalog once and answers lookups by id. AllMovements creates every move
 * through the helpers Roll, Plain, Choice and Sub, and the dictionary built with the instance keys
 * them by ID for GetMovement. BasicMovements, AdvancedMovements and GetAdvancedMovementsFor return
 * only ids, which callers resolve through GetMovement. The static DWMovsReference instance is the
 * object Program registers as a singleton. Every tab, and any code that reads the property
 * directly, therefore works with the same move objects.
 */
using ObmeRa.Shared.DW;
using ObmeRa.Shared.PbtA;

namespace VikingShared.DW;

/// <summary>
/// The moves of the game. Each move is one shared object, so its use count is seen by every page.
/// Texts use DecodedString's markup: "*" opens bold and "**" closes it.
/// </summary>
public class DWMovementsService
{
	/// <summary>
	/// Initialized once, the first time the type's statics are used. Program registers this object
	/// itself rather than the type, so the container never builds a second instance, and the
	/// dictionary below is filled only once per process.
	/// </summary>
	public static DWMovementsService DWMovsReference { get; } = new();

	/// <summary>
	/// Ids of the shared basic moves, kept in this order. Seven of them are built with Roll and
	/// carry a stat and three result texts. Assist is built with Plain, so its Stat and result
	/// parts are left at their defaults.
	/// </summary>
	public List<DWMovementIDs> BasicMovements { get; } = new()
	{
		DWMovementIDs.Strike, DWMovementIDs.Shoot, DWMovementIDs.Endure, DWMovementIDs.Dodge,
		DWMovementIDs.Recall, DWMovementIDs.Scout, DWMovementIDs.Persuade, DWMovementIDs.Assist
	};

	/// <summary>
	/// Ids of the special moves open to any class. All three are built with Plain, so none has a
	/// stat or results; LastBreath carries its two outcomes as Options instead.
	/// </summary>
	public List<DWMovementIDs> AdvancedMovements { get; } = new()
	{
		DWMovementIDs.LastBreath, DWMovementIDs.MakeCamp, DWMovementIDs.LevelUp
	};

	/// <summary>
	/// Keyed by each move's ID. ToDictionary throws if two entries share an ID, so a repeated id in
	/// AllMovements would fail while DWMovsReference is first created. Only top-level moves become
	/// keys: the Sub options inside a Choice are never added, which is how GetMovement can return
	/// null for them.
	/// </summary>
	readonly Dictionary<DWMovementIDs, DWMovement> movements = AllMovements().ToDictionary(m => m.ID);

	/// <summary>
	/// The move of that id, or null for an id that is no move, such as a sub-option.
	/// </summary>
	public DWMovement GetMovement(DWMovementIDs id) => movements.GetValueOrDefault(id);

	/// <summary>
	/// Each class gets three advanced move ids, in the same order as in AllMovements. The discard
	/// arm serves every class value not named above, and its ids are the ones under the Bearer
	/// heading there, matching the last arm of StartSheet. Each call makes a new list, so a caller
	/// may change it without touching later results. Example: Paladin gives Aura, Smite and Vigil,
	/// all three built with Plain.
	/// </summary>
	public List<DWMovementIDs> GetAdvancedMovementsFor(DWClasses profession) => profession switch
	{
		DWClasses.Barbarian => new() { DWMovementIDs.Roar, DWMovementIDs.Unbreakable, DWMovementIDs.TwoHands },
		DWClasses.Bard => new() { DWMovementIDs.Echo, DWMovementIDs.Rumor, DWMovementIDs.Encore },
		DWClasses.Cleric => new() { DWMovementIDs.Blessing, DWMovementIDs.Sanctuary, DWMovementIDs.Miracle },
		DWClasses.Druid => new() { DWMovementIDs.Beastspeech, DWMovementIDs.Thornwall, DWMovementIDs.RootsDeep },
		DWClasses.Ranger => new() { DWMovementIDs.SwiftShot, DWMovementIDs.CampCraft, DWMovementIDs.TwinArrows },
		DWClasses.Fighter => new() { DWMovementIDs.Veteran, DWMovementIDs.IronHide, DWMovementIDs.Cleave },
		DWClasses.Wizard => new() { DWMovementIDs.Ritual, DWMovementIDs.Counterspell, DWMovementIDs.Familiar },
		DWClasses.Paladin => new() { DWMovementIDs.Aura, DWMovementIDs.Smite, DWMovementIDs.Vigil },
		DWClasses.Thief => new() { DWMovementIDs.Shadowstep, DWMovementIDs.Pickpocket, DWMovementIDs.Ambush },
		_ => new() { DWMovementIDs.Mule, DWMovementIDs.Scrounge, DWMovementIDs.Loyal }
	};

	/// <summary>
	/// Makes a move that is rolled: Stat selects the stat whose modifier RequestRoll adds to 2d6.
	/// Each text becomes the MainText of its part. on6 falls back to a shared text in which the
	/// master makes a move, and only Shapeshift passes its own. Example: dice of 4 and 5 with a +1
	/// modifier give 10 in RequestRoll. RequestRoll publishes only the total and the move's title,
	/// not which consequence applies.
	/// </summary>
	static DWMovement Roll(DWMovementIDs id, string tittle, DWStats stat, string preCondition, string on10, string on79,
		string on6 = "Las cosas se tuercen: el máster hace un movimiento.") => new()
	{
		ID = id,
		Tittle = tittle,
		Stat = stat,
		PreCondition = new() { MainText = preCondition },
		ConsequencesOn10 = new() { MainText = on10 },
		ConsequencesOn79 = new() { MainText = on79 },
		ConsequencesOn6 = new() { MainText = on6 }
	};

	/// <summary>
	/// Makes a move that is not rolled: no Stat and no consequence parts are set, only the
	/// precondition text. Any extra strings become PreCondition.Options, in order. With none, as
	/// for Assist or MakeCamp, Options is an empty list rather than null.
	/// </summary>
	static DWMovement Plain(DWMovementIDs id, string tittle, string preCondition, params string[] options) => new()
	{
		ID = id,
		Tittle = tittle,
		PreCondition = new() { MainText = preCondition, Options = options.ToList() }
	};

	/// <summary>
	/// Makes a move whose choices are sub-moves instead of plain text options. They are stored in
	/// SelectableOptions beside the precondition text.
	/// </summary>
	static DWMovement Choice(DWMovementIDs id, string tittle, string preCondition, params SubMovement[] options)
	{
		// Reuses Plain with no extra strings, so Options stays empty and every choice lives in the
		// sub-moves.
		var movement = Plain(id, tittle, preCondition);
		// Copied into a new list in the given order; every Choice below passes exactly three.
		movement.SelectableOptions = options.ToList();
		return movement;
	}

	/// <summary>
	/// Sub-moves exist only inside their parent's SelectableOptions, each with its own id such as
	/// AppetiteGlory. They carry a title and a description but no stat or results, and they are
	/// never keys of the dictionary.
	/// </summary>
	static SubMovement Sub(DWMovementIDs id, string tittle, string description) =>
		new() { ID = id, Tittle = tittle, Description = description };

	/// <summary>
	/// Lists eleven shared moves, then five for each class. In each class group, the first two are
	/// the starting ids StartSheet gives that class, one built with Roll and one with Choice. The
	/// last three are the ids GetAdvancedMovementsFor returns for it, all built with Plain. The
	/// array is enumerated once, when the dictionary is built, so each move object here is the
	/// single shared copy of that move.
	/// </summary>
	static IEnumerable<DWMovement> AllMovements() => new[]
	{
		// Basic moves
		Roll(DWMovementIDs.Strike, "Golpear", DWStats.STR, "Cuando te lanzas contra un enemigo que tienes al alcance del brazo, *tira+FUE**.",
			"Tu golpe entra limpio: causas tu daño y su respuesta no te toca.", "Le alcanzas, pero también te alcanza: los dos causáis daño."),
		Roll(DWMovementIDs.Shoot, "Disparar", DWStats.DEX, "Cuando apuntas a un blanco lejano y sueltas el tiro, *tira+DES**.",
			"Das justo donde querías y causas tu daño.", "Das en el blanco, pero pierdes munición o te expones para hacerlo."),
		Roll(DWMovementIDs.Endure, "Aguantar", DWStats.CON, "Cuando resistes con el cuerpo frío, veneno, cansancio o dolor, *tira+CON**.",
			"Lo aguantas sin que te deje marca.", "Lo aguantas, pero pagas un precio: pierdes algo de tiempo, fuerzas o ventaja."),
		Roll(DWMovementIDs.Dodge, "Esquivar", DWStats.DEX, "Cuando te apartas a tiempo de algo que se te viene encima, *tira+DES**.",
			"Sales del peligro con elegancia.", "Sales del peligro, pero a medias: el máster te ofrece un trato peor."),
		Roll(DWMovementIDs.Recall, "Rebuscar en la memoria", DWStats.INT, "Cuando buscas en lo que has leído u oído algo sobre lo que tienes delante, *tira+INT**.",
			"El máster te cuenta algo interesante y útil.", "El máster te cuenta algo interesante; que sea útil depende de ti."),
		Roll(DWMovementIDs.Scout, "Observar", DWStats.WIS, "Cuando te paras a estudiar con calma un lugar o a alguien, *tira+SAB**.",
			"Haz tres preguntas al máster sobre lo que ves.", "Haz una pregunta al máster sobre lo que ves."),
		Roll(DWMovementIDs.Persuade, "Convencer", DWStats.CHA, "Cuando intentas que alguien haga lo que quieres ofreciéndole algo a cambio, *tira+CAR**.",
			"Acepta el trato tal como lo propones.", "Acepta, pero pide algo más o una prueba de que cumplirás."),
		Plain(DWMovementIDs.Assist, "Echar una mano", "Cuando ayudas o estorbas a otro personaje, dile cómo. Su tirada gana *+1** o *-2** según lo que hagas."),
		// Special moves
		Plain(DWMovementIDs.LastBreath, "Último aliento", "Cuando caes a 0 PG, ves lo que hay al otro lado. El máster te ofrece un trato para volver:",
			"Aceptas y vuelves con *1 PG**.", "Lo rechazas y tu historia termina aquí."),
		Plain(DWMovementIDs.MakeCamp, "Acampar", "Cuando paras a descansar en un lugar seguro, gasta una ración. Si duermes toda la noche, recuperas la mitad de tus PG."),
		Plain(DWMovementIDs.LevelUp, "Subir de nivel", "Cuando descansas y tienes suficientes PX, gasta los PX y elige *un movimiento avanzado** de tu clase."),
		// Barbarian
		Roll(DWMovementIDs.Rage, "Furia", DWStats.STR, "Cuando te dejas llevar por la ira en combate, *tira+FUE**.",
			"Mientras dure la furia, causas +1d4 de daño y no sientes el dolor.", "Causas +1d4 de daño, pero no distingues amigos de enemigos."),
		Choice(DWMovementIDs.Appetite, "Apetitos", "Tienes hambre de algo que el mundo no basta para saciar. Marca lo que buscas:",
			Sub(DWMovementIDs.AppetiteGlory, "Gloria", "Que tus hazañas se canten en todas partes."),
			Sub(DWMovementIDs.AppetiteRiches, "Riquezas", "Oro, joyas y todo lo que brille."),
			Sub(DWMovementIDs.AppetiteBlood, "Sangre", "Un rival a tu altura.")),
		Plain(DWMovementIDs.Roar, "Rugido", "Cuando gritas con toda tu alma, los enemigos débiles huyen y los demás dudan un instante."),
		Plain(DWMovementIDs.Unbreakable, "Irrompible", "La primera vez en cada combate que caerías a 0 PG, te quedas con *1 PG**."),
		Plain(DWMovementIDs.TwoHands, "Dos manos", "Cuando luchas con un arma en cada mano, causas *+1 de daño**."),
		// Bard
		Roll(DWMovementIDs.Song, "Canción", DWStats.CHA, "Cuando tocas una pieza para animar o calmar a quien te escucha, *tira+CAR**.",
			"Elige dos: curas 1d8 PG, das +1 a la próxima tirada de alguien o calmas a una bestia.", "Elige uno, pero llamas la atención de alguien que no querías."),
		Choice(DWMovementIDs.Repertoire, "Repertorio", "Tus canciones hablan de un tema que dominas. Marca cuál:",
			Sub(DWMovementIDs.RepertoireLove, "Amor", "Las baladas te abren cualquier corazón."),
			Sub(DWMovementIDs.RepertoireWar, "Guerra", "Tus marchas dan valor a los cobardes."),
			Sub(DWMovementIDs.RepertoireSorrow, "Pena", "Tus lamentos hacen llorar a las piedras.")),
		Plain(DWMovementIDs.Echo, "Eco", "Cuando repites en voz alta lo último que alguien dijo, sabes si mentía."),
		Plain(DWMovementIDs.Rumor, "Rumor", "Cuando llegas a un lugar habitado, el máster te cuenta *un rumor** cierto sobre él."),
		Plain(DWMovementIDs.Encore, "Otra más", "Cuando tu canción funciona, puedes repetirla una vez más sin tirar."),
		// Cleric
		Roll(DWMovementIDs.Prayer, "Plegaria", DWStats.WIS, "Cuando pides a tu dios un favor concreto, *tira+SAB**.",
			"Tu dios escucha y concede el favor.", "Tu dios concede el favor, pero te pide algo a cambio."),
		Choice(DWMovementIDs.Domain, "Dominio", "Tu dios gobierna una parte del mundo. Marca cuál:",
			Sub(DWMovementIDs.DomainLight, "Luz", "Puedes hacer brillar tu símbolo sagrado como una antorcha."),
			Sub(DWMovementIDs.DomainHarvest, "Cosecha", "Donde duermes, la tierra da fruto."),
			Sub(DWMovementIDs.DomainDeath, "Muerte", "Los muertos responden una pregunta si se la haces.")),
		Plain(DWMovementIDs.Blessing, "Bendición", "Cuando bendices a un aliado antes del peligro, gana *+1** a su próxima tirada."),
		Plain(DWMovementIDs.Sanctuary, "Santuario", "Cuando trazas un círculo sagrado, nada que tu dios deteste puede cruzarlo sin sufrir."),
		Plain(DWMovementIDs.Miracle, "Milagro", "Una vez por aventura, tu dios obra un prodigio que tú describes; el máster dice el precio."),
		// Druid
		Roll(DWMovementIDs.Shapeshift, "Cambiar de forma", DWStats.WIS, "Cuando tomas la forma de un animal que conoces, *tira+SAB**.",
			"Tomas la forma y ganas 3 puntos de forma para gastar en sus habilidades.", "Tomas la forma y ganas 1 punto de forma.", "Tomas la forma, pero el animal pesa más que tú."),
		Choice(DWMovementIDs.BornOf, "Nacido de la tierra", "Vienes de un lugar salvaje que te marca. Marca cuál:",
			Sub(DWMovementIDs.BornForest, "Bosque", "Te mueves entre árboles sin hacer ruido."),
			Sub(DWMovementIDs.BornSea, "Mar", "Nadas como un pez y nunca te mareas."),
			Sub(DWMovementIDs.BornMountain, "Montaña", "El frío y la altura no te afectan.")),
		Plain(DWMovementIDs.Beastspeech, "Lengua de bestias", "Puedes hablar con cualquier animal; no todos quieren contestarte."),
		Plain(DWMovementIDs.Thornwall, "Muro de espinas", "Cuando tocas la tierra, brota un seto espinoso que bloquea el paso."),
		Plain(DWMovementIDs.RootsDeep, "Raíces hondas", "Mientras pisas tierra viva, ganas *+1 armadura**."),
		// Ranger
		Roll(DWMovementIDs.Track, "Rastrear", DWStats.WIS, "Cuando sigues el rastro de algo que pasó por aquí, *tira+SAB**.",
			"Sigues el rastro hasta su final o hasta que cambie el terreno.", "Sigues el rastro, pero tardas y llegas cuando ya te esperan."),
		Choice(DWMovementIDs.Companion, "Compañero animal", "Te acompaña un animal fiel. Marca cuál:",
			Sub(DWMovementIDs.CompanionWolf, "Lobo", "Huele al enemigo antes de que llegue."),
			Sub(DWMovementIDs.CompanionHawk, "Halcón", "Ve desde el cielo lo que hay más allá."),
			Sub(DWMovementIDs.CompanionBear, "Oso", "Carga con peso y asusta a cualquiera.")),
		Plain(DWMovementIDs.SwiftShot, "Tiro rápido", "Cuando disparas primero en un combate, causas *+1d4 de daño**."),
		Plain(DWMovementIDs.CampCraft, "Vida al raso", "Cuando acampas en la naturaleza, no gastas raciones."),
		Plain(DWMovementIDs.TwinArrows, "Flechas gemelas", "Cuando disparas, puedes repartir tu daño entre dos blancos cercanos."),
		// Fighter
		Choice(DWMovementIDs.SignatureWeapon, "Arma predilecta", "Llevas un arma que es parte de ti. Marca cómo es:",
			Sub(DWMovementIDs.WeaponHeavy, "Pesada", "Causa +1 de daño."),
			Sub(DWMovementIDs.WeaponSharp, "Afilada", "Atraviesa 1 punto de armadura."),
			Sub(DWMovementIDs.WeaponLong, "Larga", "Alcanza a quien está a dos pasos.")),
		Roll(DWMovementIDs.Shatter, "Romper", DWStats.STR, "Cuando usas la fuerza bruta contra una puerta, una reja o un escudo, *tira+FUE**.",
			"Lo rompes sin más.", "Lo rompes, pero haces mucho ruido o dañas tu arma."),
		Plain(DWMovementIDs.Veteran, "Veterano", "Cuando miras a un enemigo, sabes si puedes vencerlo."),
		Plain(DWMovementIDs.IronHide, "Piel de hierro", "Ganas *+1 armadura** permanente."),
		Plain(DWMovementIDs.Cleave, "Tajo amplio", "Cuando matas a un enemigo de un golpe, puedes golpear a otro cercano."),
		// Wizard
		Choice(DWMovementIDs.Spellbook, "Grimorio", "Tu libro guarda los conjuros que has aprendido. Marca los que preparas:",
			Sub(DWMovementIDs.SpellLight, "Luz", "Un objeto brilla como una lámpara."),
			Sub(DWMovementIDs.SpellShield, "Escudo", "Un aliado gana +1 armadura hasta que lo sueltes."),
			Sub(DWMovementIDs.SpellBolt, "Rayo", "Causas 2d4 de daño a un blanco que ves.")),
		Roll(DWMovementIDs.Cast, "Lanzar un conjuro", DWStats.INT, "Cuando recitas un conjuro preparado, *tira+INT**.",
			"El conjuro funciona como esperabas.", "Funciona, pero elige: llamas la atención, lo olvidas hasta descansar o sufres -1 a lanzar."),
		Plain(DWMovementIDs.Ritual, "Ritual", "Cuando dedicas horas y materiales a un lugar de poder, el máster te dice qué puedes lograr y qué necesitas."),
		Plain(DWMovementIDs.Counterspell, "Contrahechizo", "Cuando alguien lanza un conjuro cerca de ti, puedes olvidar uno tuyo para anularlo."),
		Plain(DWMovementIDs.Familiar, "Familiar", "Un pequeño animal te sirve; ves por sus ojos cuando cierras los tuyos."),
		// Paladin
		Choice(DWMovementIDs.Oath, "Juramento", "Juraste servir a un ideal. Marca cuál:",
			Sub(DWMovementIDs.OathJustice, "Justicia", "Nunca dejas escapar a un culpable."),
			Sub(DWMovementIDs.OathMercy, "Misericordia", "Nunca rematas a quien se rinde."),
			Sub(DWMovementIDs.OathValor, "Valor", "Nunca das la espalda a un desafío.")),
		Roll(DWMovementIDs.LayOnHands, "Imposición de manos", DWStats.CHA, "Cuando tocas la herida de otro y rezas, *tira+CAR**.",
			"Curas 1d8 PG sin coste.", "Curas 1d8 PG, pero tú recibes la mitad de ese daño."),
		Plain(DWMovementIDs.Aura, "Aura", "Tus aliados cercanos no pueden ser asustados."),
		Plain(DWMovementIDs.Smite, "Castigo", "Cuando golpeas a un enemigo de tu juramento, causas *+1d6 de daño**."),
		Plain(DWMovementIDs.Vigil, "Vigilia", "Cuando haces guardia toda la noche, no necesitas dormir y nadie te sorprende."),
		// Thief
		Roll(DWMovementIDs.Sneak, "Sigilo", DWStats.DEX, "Cuando te mueves sin ser visto ni oído, *tira+DES**.",
			"Nadie nota tu presencia.", "Llegas, pero dejas una pista que alguien encontrará."),
		Choice(DWMovementIDs.Tools, "Herramientas del oficio", "Llevas siempre encima lo necesario. Marca qué:",
			Sub(DWMovementIDs.ToolsPicks, "Ganzúas", "Abres cerraduras sencillas sin tirar."),
			Sub(DWMovementIDs.ToolsPoison, "Veneno", "Tu próximo golpe causa +1d4 de daño."),
			Sub(DWMovementIDs.ToolsDisguise, "Disfraz", "Pasas por otra persona a primera vista.")),
		Plain(DWMovementIDs.Shadowstep, "Paso de sombra", "Cuando estás a oscuras, puedes aparecer en otra sombra cercana."),
		Plain(DWMovementIDs.Pickpocket, "Dedos ligeros", "Cuando rozas a alguien, puedes quitarle algo pequeño sin que lo note."),
		Plain(DWMovementIDs.Ambush, "Emboscada", "Cuando atacas a quien no te ha visto, causas *tu daño +1d6**."),
		// Bearer
		Roll(DWMovementIDs.Burden, "Cargar", DWStats.CON, "Cuando llevas a cuestas más de lo que deberías, *tira+CON**.",
			"Lo llevas sin problema todo el día.", "Lo llevas, pero vas despacio y te cansas."),
		Choice(DWMovementIDs.Pack, "La mochila", "En tu mochila nunca falta algo. Marca qué:",
			Sub(DWMovementIDs.PackRope, "Cuerda", "Quince metros de cuerda buena."),
			Sub(DWMovementIDs.PackLantern, "Farol", "Luz para todo el grupo."),
			Sub(DWMovementIDs.PackCookpot, "Olla", "Una comida caliente cura 1 PG a cada uno.")),
		Plain(DWMovementIDs.Mule, "Mula de carga", "Ganas *+4 a tu carga máxima**."),
		Plain(DWMovementIDs.Scrounge, "Rebuscar", "Cuando registras un lugar abandonado, siempre encuentras algo aprovechable."),
		Plain(DWMovementIDs.Loyal, "Leal", "Cuando un aliado cae, puedes llevarlo a salvo aunque no puedas con tu alma.")
	};
}
