/*
 * Renders one move as a card: a header with the title, roll expression and player bonus, an
 * optional roll-result badge and icons, and a collapsible body whose layout depends on the move's
 * concrete type. USMovement moves show precondition, 7-9, 10+ and advanced text. Other moves show
 * labelled <6, 7-9 and >10 sections plus selectable sub-moves read through a DWMovement cast. The
 * injected Player and Game are used together: sub-move checkboxes add or remove IDs in
 * Player.ClassMovments and persist them through Game.StoreChangesOn, and the roll icons call
 * Game.RequestRoll. Clicking the card toggles State between collapsed and expanded.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using ObmeRa.Shared.PbtA;
using ObmeRa.Shared.UrbanShadows;
using ObmeRa.Shared.DW;
using VikingShared.DW;
using Microsoft.AspNetCore.Components;

namespace DungeonWorld.Controls.UrbanShadows;

public class MovementViewer : ComponentBase
{
	/// <summary>
	/// Resolved from the service container rather than passed by the parent. Toggle changes its
	/// ClassMovments collection in place.
	/// </summary>
	[Inject]
	DWPlayer Player { get; set; }
	[Inject]
	DWMainController Game { get; set; }

	[Parameter]
	public IMovement Movement { get; set; } = new USMovement(MovementIDs.aLookingGlance, Characteristics.swift);

	/// <summary>
	/// Defaults to Minimized, the first enum member, so a card starts collapsed unless the parent
	/// passes State. MovementCollection does not pass it. Because this is a parameter, a parent
	/// re-render that does pass State overwrites the local toggle.
	/// </summary>
	[Parameter]
	public States State { get; set; }

	/// <summary>
	/// When true, the card root gets the move's HowOften text as an extra CSS class, and the roll
	/// badge may appear. The style block defines backgrounds for NeverUsed, FewUses, LotsOfUses and
	/// ToMuch, so only matching values get a colour.
	/// </summary>
	[Parameter]
	public bool IsLastMasterBox { get; set; }

	/// <summary>
	/// Null hides the badge. A value selects a colour through RollResultColor.
	/// </summary>
	[Parameter]
	public int? RollResult { get; set; }

	public int NumTimesUsed { get; set; }

	public enum States
	{
		Minimized,
		Maximized
	}

	/// <summary>
	/// Maps a roll to a badge class: below 7 is "red", 7 to 9 is "orange", and 10 or more is
	/// "green". For example, 8 fails "&lt; 7", passes "&lt; 10", and yields "orange".
	/// </summary>
	private string RollResultColor
	{
		get
		{
			// Lifted comparisons on a null int? are false, so without this check a missing result
			// would fall through both tests and return "green".
			if (RollResult == null)
			{
				return "";
			}

			if (RollResult < 7)
			{
				return "red";
			}

			if (RollResult < 10)
			{
				return "orange";
			}

			return "green";
		}
	}

    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        __builder.OpenElement(0, "div");
        // HowOften is read only when IsLastMasterBox is true. Otherwise only the base class is
        // applied.
        __builder.AddAttribute(1, "class", "MovementViewerMain " + (IsLastMasterBox ? Movement.HowOften.ToString() : ""));
        __builder.AddAttribute(2, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, HeaderClicked));
        // Stops the click from bubbling past the card, so ancestor elements do not also receive
        // it.
        __builder.AddEventStopPropagationAttribute(3, "onclick", true);
        __builder.OpenElement(4, "div");
        __builder.AddAttribute(5, "class", "MovementHeader");
        // The header text comes from MovementHeader, which never throws because it catches
        // failures and returns "fallo" instead.
        __builder.AddContent(6, MovementHeader);
        __builder.AddMarkupContent(7, "\r\n\t\t");
        __builder.OpenElement(8, "div");
        __builder.AddAttribute(9, "class", "buttonsBox d-flex gap-2 align-items-center px-2");
        if (IsLastMasterBox)
        {
            // The badge needs both the flag and a value. Either one alone renders nothing here.
            if (RollResult.HasValue)
            {
                __builder.OpenElement(10, "div");
                __builder.AddAttribute(11, "class", "RollResultBox " + RollResultColor);
                // The int? is rendered as its number text inside a box coloured by
                // RollResultColor.
                __builder.AddContent(12, RollResult);
                __builder.CloseElement();
            }
        }
        if (Movement.IsImproved)
        {
            __builder.AddMarkupContent(13, "<img src=\"imgs/US/UpgradedIcon.svg\" width=\"16\" height=\"16\">");
        }
        // Moves with a roll get a dice icon and moves without one get a speech bubble. Both call
        // RollClicked, so a request is sent in either case.
        if (Movement.HasRoll())
        {
            __builder.OpenElement(14, "img");
            __builder.AddAttribute(15, "src", "imgs/US/dice-5-outline.svg");
            __builder.AddAttribute(16, "width", "18");
            __builder.AddAttribute(17, "height", "18");
            __builder.AddAttribute(18, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, RollClicked));
            // Keeps the icon click from reaching the card's own onclick, so rolling does not also
            // collapse or expand the card.
            __builder.AddEventStopPropagationAttribute(19, "onclick", true);
            __builder.CloseElement();
        }
        else
        {
            __builder.OpenElement(20, "img");
            __builder.AddAttribute(21, "src", "imgs/US/ComicBubble.svg");
            __builder.AddAttribute(22, "width", "18");
            __builder.AddAttribute(23, "height", "18");
            __builder.AddAttribute(24, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, RollClicked));
            __builder.AddEventStopPropagationAttribute(25, "onclick", true);
            __builder.CloseElement();
        }
        __builder.CloseElement();
        __builder.CloseElement();
        __builder.AddMarkupContent(26, "\r\n\t");
        __builder.OpenElement(27, "div");
        // The Hide class sets height to 0, and the outer div's overflow hidden and transition
        // animate the collapse. The content stays in the render tree.
        __builder.AddAttribute(28, "class", "MovementContentOuter " + ((State == States.Minimized) ? "Hide" : ""));
        // The runtime type picks the layout. Any move that is not a USMovement takes the else
        // branch, which later reads it as a DWMovement.
        if (Movement is USMovement)
        {
            __builder.OpenElement(29, "div");
            __builder.AddAttribute(30, "class", "MovementContent");
            __builder.OpenComponent<DecodedString>(31);
            // Precondition text and options go through DecodedString, so asterisks and line breaks
            // become markup.
            __builder.AddAttribute(32, "Value", Movement.PreCondition.MainText);
            __builder.CloseComponent();
            if (Movement.PreCondition.Options != null && Movement.PreCondition.Options.Count > 0)
            {
                __builder.OpenElement(33, "ul");
                foreach (var item in Movement.PreCondition.Options)
                {
                    __builder.OpenElement(34, "li");
                    __builder.OpenComponent<DecodedString>(35);
                    __builder.AddAttribute(36, "Value", item);
                    __builder.CloseComponent();
                    __builder.CloseElement();
                }
                __builder.CloseElement();
            }
            if (Movement.ConsequencesOn79!= null)
            {
                // Consequence text in this branch is added with AddContent, so it is HTML-escaped
                // and shown literally, unlike the precondition. It has no range label.
                __builder.AddContent(37, Movement.ConsequencesOn79.MainText);
                if (Movement.ConsequencesOn79.Options != null && Movement.ConsequencesOn79.Options.Count > 0)
                {
                    __builder.OpenElement(38, "ul");
                    foreach (var item in Movement.ConsequencesOn79.Options)
                    {
                        __builder.OpenElement(39, "li");
                        __builder.AddContent(40, item);
                        __builder.CloseElement();
                    }
                    __builder.CloseElement();
                }
            }
            if (Movement.ConsequencesOn10!= null)
            {
                __builder.AddContent(41, Movement.ConsequencesOn10.MainText);
                if (Movement.ConsequencesOn10.Options != null && Movement.ConsequencesOn10.Options.Count > 0)
                {
                    __builder.OpenElement(42, "ul");
                    foreach (var item in Movement.ConsequencesOn10.Options)
                    {
                        __builder.OpenElement(43, "li");
                        __builder.AddContent(44, item);
                        __builder.CloseElement();
                    }
                    __builder.CloseElement();
                }
            }
            // The advanced section is shown only when its MainText is non-null and non-empty.
            if (Movement.AvancedConsequences != null && Movement.AvancedConsequences.MainText != null && Movement.AvancedConsequences.MainText!="")
            {
                __builder.OpenElement(45, "div");
                // Unimproved moves still show their advanced text, but the NotAdvancedMovement
                // style fades it to half opacity.
                __builder.AddAttribute(46, "class", "AdvancedMovementContent " + (Movement.IsImproved ? "" : "NotAdvancedMovement"));
                __builder.AddContent(47, Movement.AvancedConsequences.MainText);
                if (Movement.AvancedConsequences.Options != null && Movement.AvancedConsequences.Options.Count > 0)
                {
                    __builder.OpenElement(48, "ul");
                    foreach (var item in Movement.AvancedConsequences.Options)
                    {
                        __builder.OpenElement(49, "li");
                        __builder.AddContent(50, item);
                        __builder.CloseElement();
                    }
                    __builder.CloseElement();
                }
                __builder.CloseElement();
            }
            __builder.CloseElement();
        }
        else
        {
            __builder.OpenElement(51, "div");
            __builder.AddAttribute(52, "class", "MovementContent");
            // Unlike the USMovement branch, each section here is skipped when its object is null
            // or its MainText is "".
            if (Movement.PreCondition != null && Movement.PreCondition.MainText!="")
            {
                __builder.OpenComponent<DecodedString>(53);
                __builder.AddAttribute(54, "Value", Movement.PreCondition.MainText);
                __builder.CloseComponent();
            }
            // This checks the options on their own, so a list can appear even when the
            // precondition's MainText is empty.
            if (Movement.PreCondition?.Options != null && Movement.PreCondition.Options.Count > 0)
            {
                __builder.OpenElement(55, "ul");
                foreach (var item in Movement.PreCondition.Options)
                {
                    __builder.OpenElement(56, "li");
                    __builder.OpenComponent<DecodedString>(57);
                    __builder.AddAttribute(58, "Value", item);
                    __builder.CloseComponent();
                    __builder.CloseElement();
                }
                __builder.CloseElement();
            }
            if (Movement.ConsequencesOn6!= null && Movement.ConsequencesOn6.MainText!="")
            {
                __builder.OpenElement(59, "div");
                __builder.AddAttribute(60, "class", "d-flex mb-2");
                __builder.OpenElement(61, "div");
                __builder.OpenElement(62, "span");
                __builder.AddAttribute(63, "class", "MovementRangeMarker");
                // Added as text content, so the "<" is escaped and shown as a character rather
                // than parsed as a tag.
                __builder.AddContent(64, "<6");
                __builder.AddContent(65, ":");
                __builder.CloseElement();
                __builder.CloseElement();
                __builder.AddMarkupContent(66, " \r\n\t\t\t\t\t");
                __builder.OpenElement(67, "div");
                // Main text is plain escaped content. Only the option items pass through
                // DecodedString.
                __builder.AddContent(68, Movement.ConsequencesOn6.MainText);
                if (Movement.ConsequencesOn6.Options != null && Movement.ConsequencesOn6.Options.Count > 0)
                {
                    __builder.OpenElement(69, "ul");
                    foreach (var item in Movement.ConsequencesOn6.Options)
                    {
                        __builder.OpenElement(70, "li");
                        __builder.OpenComponent<DecodedString>(71);
                        __builder.AddAttribute(72, "Value", item);
                        __builder.CloseComponent();
                        __builder.CloseElement();
                    }
                    __builder.CloseElement();
                }
                __builder.CloseElement();
                __builder.CloseElement();
            }
            if (Movement.ConsequencesOn79!= null && Movement.ConsequencesOn79.MainText!="")
            {
                __builder.OpenElement(73, "div");
                __builder.AddAttribute(74, "class", "d-flex mb-2");
                __builder.AddMarkupContent(75, "<div><span class=\"MovementRangeMarker\">7-9:</span></div> \r\n\t\t\t\t\t");
                __builder.OpenElement(76, "div");
                __builder.AddContent(77, Movement.ConsequencesOn79.MainText);
                if (Movement.ConsequencesOn79.Options != null && Movement.ConsequencesOn79.Options.Count > 0)
                {
                    __builder.OpenElement(78, "ul");
                    foreach (var item in Movement.ConsequencesOn79.Options)
                    {
                        __builder.OpenElement(79, "li");
                        __builder.OpenComponent<DecodedString>(80);
                        __builder.AddAttribute(81, "Value", item);
                        __builder.CloseComponent();
                        __builder.CloseElement();
                    }
                    __builder.CloseElement();
                }
                __builder.CloseElement();
                __builder.CloseElement();
            }
            if (Movement.ConsequencesOn10!= null && Movement.ConsequencesOn10.MainText!="")
            {
                __builder.OpenElement(82, "div");
                __builder.AddAttribute(83, "class", "d-flex");
                __builder.AddMarkupContent(84, "<div><span class=\"MovementRangeMarker\">>10:</span></div> \r\n\t\t\t\t\t");
                __builder.OpenElement(85, "div");
                __builder.AddContent(86, Movement.ConsequencesOn10.MainText);
                if (Movement.ConsequencesOn10.Options != null && Movement.ConsequencesOn10.Options.Count > 0)
                {
                    __builder.OpenElement(87, "ul");
                    foreach (var item in Movement.ConsequencesOn10.Options)
                    {
                        __builder.OpenElement(88, "li");
                        __builder.OpenComponent<DecodedString>(89);
                        __builder.AddAttribute(90, "Value", item);
                        __builder.CloseComponent();
                        __builder.CloseElement();
                    }
                    __builder.CloseElement();
                }
                __builder.CloseElement();
                __builder.CloseElement();
            }
            // Sub-moves render only when HasSubMovements is true and SelectableOptions is
            // non-null. Each one gets a checkbox, a bold title and a description.
            if ((Movement as DWMovement).HasSubMovements && (Movement as DWMovement).SelectableOptions!=null)
            {
                foreach (var sub in (Movement as DWMovement).SelectableOptions)
                {
                    __builder.OpenElement(91, "div");
                    __builder.AddAttribute(92, "class", "mb-2");
                    __builder.OpenComponent<RedCheckBox>(93);
                    // The checked state is recomputed on every render from Player.ClassMovments,
                    // not stored in this component.
                    __builder.AddAttribute(94, "Value", CheckSubID(sub));
                    // The foreach variable is fresh on each pass, so each checkbox's lambda
                    // toggles its own sub-move.
                    __builder.AddAttribute(95, "Clicked", EventCallback.Factory.Create(this, async () => {
							await Toggle(sub);
						}));
                    __builder.CloseComponent();
                    __builder.AddMarkupContent(96, "\r\n\t\t\t\t\t\t");
                    __builder.OpenElement(97, "span");
                    __builder.AddAttribute(98, "style", "font-weight:bold; margin-right:10px;");
                    __builder.AddContent(99, sub.Tittle);
                    __builder.CloseElement();
                    __builder.AddContent(100, sub.Description);
                    __builder.CloseElement();
                }
            }
            __builder.CloseElement();
        }
        __builder.CloseElement();
        __builder.CloseElement();
        __builder.AddMarkupContent(101, "\r\n\r\n");
        // This style block is emitted with every card. It holds the red, orange and green badge
        // colours and the HowOften background classes used at the card root.
        __builder.AddMarkupContent(102, "<style>\r\n\t.MovementViewerMain {\r\n\t\tfont-family: \'Roboto\', sans-serif;\r\n\t\tfont-size: 12px;\r\n\t\tbackground-color: #F0F0F0;\r\n\t\tcolor: black;\r\n\t\tflex-grow: 1;\r\n\t\tcursor: pointer;\r\n\t}\r\n\t.External{\r\n\t\tbackground-color: aliceblue;\r\n\t}\r\n\r\n\t.MovementHeader {\r\n\t\tfont-family: \'Alegreya SC\', serif;\r\n\t\tfont-size: 20px;\r\n\t\tdisplay: flex;\r\n\t\talign-items: center;\r\n\t\tjustify-content: space-between;\r\n\t\tpadding-left: 5px;\t\t\r\n\t}\r\n\r\n\t.MovementContentOuter{\r\n\t\toverflow: hidden;\r\n\t\ttransition: all 1s ease-in;\r\n\t}\r\n\r\n\t.Hide{\r\n\t\theight: 0;\r\n\t}\r\n\r\n\t.MovementContent{\r\n\t\tborder-left: 3px solid red;\r\n\t\tpadding: 5px;\r\n\t\tmargin: 10px;\r\n\t\tmargin-top: 0;\r\n\t}\r\n\t.MovementContent span{\r\n\t\tfont-weight:bold;\r\n\t\tmargin-right:10px;\r\n\t\twhite-space: nowrap;\r\n\t}\r\n\r\n\t.AdvancedMovementContent\r\n\t{\r\n\t\tborder-left: 3px solid #14A911;\r\n\t\tpadding: 5px;\r\n\t\tmargin: 10px;\r\n\t\tmargin-top: 0;\r\n\t}\r\n\r\n\t.NotAdvancedMovement{\r\n\t\tbackground: #fdfbfb;\r\n\t\topacity: .5;\r\n\t\tborder-color: #adf9ac;\r\n\t}\r\n\t.RollResultBox{\r\n\t\tcolor: white;\r\n\t\tfont-size: 28px;\r\n\t\tline-height: 29px;\r\n\t\twidth: 41px;\r\n\t\ttext-align: center;\r\n\t}\r\n\t.red{ \r\n\t\tbackground-color: darkred;\r\n\t}\r\n\r\n\t.orange {\r\n\t\tbackground-color: darkgoldenrod;\r\n\t}\r\n\r\n\t.green {\r\n\t\tbackground-color: darkgreen;\r\n\t}\r\n\r\n\t.NeverUsed {\r\n\t}\r\n\r\n\t.FewUses {\r\n\t\tbackground-color: aquamarine;\r\n\t}\r\n\r\n\t.LotsOfUses {\r\n\t\tbackground-color: burlywood;\r\n\t}\r\n\r\n\t.ToMuch {\r\n\t\tbackground-color: lightcoral;\r\n\t}\r\n</style>");
    }

	/// <summary>
	/// Returns false when Game is null, so without a controller every checkbox renders unchecked.
	/// Otherwise it reports whether the sub-move's ID is in Player.ClassMovments.
	/// </summary>
	private bool CheckSubID(SubMovement subm)
    {
		if(Game==null) return false;
		return Player.ClassMovments.Contains(subm.ID);
	}

	/// <summary>
	/// Flips membership of the sub-move's ID, then persists the player with a Spanish log text:
	/// "quitó" (removed) or "añadió" (added), followed by the title. The list is changed before the
	/// store call is awaited, so a failed store leaves the local change in place. Because the
	/// handler is an EventCallback bound to this component, the card re-renders afterwards and the
	/// checkbox shows the new state.
	/// </summary>
	private async Task Toggle(SubMovement sub)
    {
		if (Player.ClassMovments.Contains(sub.ID))
		{
			Player.ClassMovments.Remove(sub.ID);
			await Game.StoreChangesOn(Player, "quitó " + sub.Tittle);
		}
		else
		{
			Player.ClassMovments.Add(sub.ID);
			await Game.StoreChangesOn(Player, "añadió " + sub.Tittle);
		}
	}


	/// <summary>
	/// Builds the title, or "" if it is null. For moves with a roll, it appends " - " and ToUI(),
	/// plus the player's bonus in parentheses when Game is set. For example, title "A", ToUI() "B"
	/// and bonus 2 give "A - B (2)". Any exception along the way returns "fallo".
	/// </summary>
	private string MovementHeader
	{
		get
		{

            try
            {
                string header = Movement.Tittle??"";
				if (Movement.HasRoll())
				{
					if (Game == null)
					{
						header += $" - {Movement.ToUI()}";
					}
					else
					{
						header += $" - {Movement.ToUI()} ({Player.getBonus(Movement)})";
					}
				}
				return header;
			}
			catch (Exception)
            {

				return "fallo";
            }
		}
	}

	/// <summary>
	/// Switches between the two states. The change is local, and the next parent render that passes
	/// State replaces it.
	/// </summary>
	private void HeaderClicked()
    {
		if (State == States.Minimized)
        {
			State = States.Maximized;
		}
		else
		{
			if (State == States.Maximized)
            {
				State = States.Minimized;
            }
        }
    }

	/// <summary>
	/// The click handler awaits the roll request. Game is used without a null check here, unlike in
	/// the header.
	/// </summary>
	private async Task RollClicked()
    {
		// Always requests a Normal roll for the current Movement, whether the dice or the speech
		// bubble was clicked.
		await Game.RequestRoll(Movement, ObmeRa.Shared.DW.RollTypes.Normal);
    }
}
