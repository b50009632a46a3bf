/*
 * Renders and edits one Dungeon World character sheet, chosen by the player name in the route.
 * OnInitializedAsync asks Game to load that sheet into the injected Player. It then builds the
 * movement lists from the shared movement reference, subscribes a toast handler to roll
 * notifications and starts the messaging client. BuildRenderTree draws the sheet straight from
 * Player. Inputs bind to Player's fields, and focus loss or click handlers pass Player to
 * Game.StoreChangesOn with a short Spanish description of the change. CurrentState picks which
 * selector overlay is drawn: the Choose methods fill a list and switch the state, and the
 * selection handlers write to Player, store it and return to Character. DisposeAsync removes the
 * roll subscription and disconnects the messaging client.
 */
using Blazored.Toast.Services;
using DungeonWorld.Controls.DW;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using ObmeRa.Shared;
using ObmeRa.Shared.DW;
using ObmeRa.Shared.Enums;
using ObmeRa.Shared.PbtA;
using ObmeRa.Shared.UrbanShadows;
using VikingShared;
using VikingShared.DW;
using VikingShared.mqtt;

namespace DungeonWorld.Pages.DW
{
	/// <summary>
	/// The route segment fills RequestedPlayerName, which is read once, in OnInitializedAsync, to
	/// pick the sheet to load.
	/// </summary>
	[Route("/DW/{RequestedPlayerName}")]
	public class DWPlayerSheet : ComponentBase, IAsyncDisposable
	{
		/// <summary>
		/// Messaging client for this page: it is initialised at the end of OnInitializedAsync and
		/// disconnected in DisposeAsync.
		/// </summary>
		[Inject]
		MQTTClient messages { get; set; } = default!;

		/// <summary>
		/// The sheet being shown. Every render reads it, and the bindings and handlers change its
		/// fields in place. Each store passes this same instance to Game.StoreChangesOn.
		/// </summary>
		[Inject]
		DWPlayer Player { get; set; } = default!;

		[Inject]
		Oracle Oracle { get; set; } = default!;

		[Inject]
		DWMovementsService Movements { get; set; } = default!;

		/// <summary>
		/// Used only by the roll notification handler set up in OnInitializedAsync.
		/// </summary>
		[Inject]
		IToastService toastService { get; set; } = default!;

		/// <summary>
		/// Loads the sheet and persists every change through StoreChangesOn. It also raises ShowRol
		/// for roll results and performs the damage roll request.
		/// </summary>
		[Inject]
		DWMainController Game { get; set; } = default!;
		[Inject]
		IJSRuntime JSRuntime { get; set; } = default!;
		[Inject]
		NavigationManager NavigationManager { get; set; } = default!;
		/// <summary>
		/// Options shown by the string selector overlay. ChooseMotivation or ShowInitialQuestions
		/// replace the whole list before the overlay opens.
		/// </summary>
		List<string> StringsForStringSelector = new();
		/// <summary>
		/// Replaced by ChooseBackground with the backgrounds offered for the player's profession.
		/// </summary>
		List<ObmeRa.Shared.DW.Background> BackgroundsForBackgroundSelector = new();
		/// <summary>
		/// Rebuilt by AdvancedMovementsSelector each time the movement selector opens. Clearing it
		/// first keeps repeated openings from stacking duplicate entries.
		/// </summary>
		List<DWMovement> MovmentsForAdvancedSelector = new();
		string EditableString = "";
		string EditableStringTopic = "";

		private enum EditableBits
		{
			Name,
			Background1,
			Background2,
			Background3x,
		}

		/// <summary>
		/// Decides which overlay BuildRenderTree draws over the sheet. Character means no overlay;
		/// any other value draws the backdrop, and the matching panel goes inside it.
		/// </summary>
		private enum States
		{
			Character,
			StringSelector,
			MovementSelector,
			BackgroundSelector,
			StringEditing
		}

		/// <summary>
		/// Bound from the route template; if the segment is missing the page does not match that
		/// route.
		/// </summary>
		[Parameter]
		public string RequestedPlayerName { get; set; } = string.Empty;


		/// <summary>
		/// Builds the sheet by hand with the render tree API. Each integer is the frame's sequence
		/// number, which Blazor's diffing uses to match frames between renders, so it must stay
		/// tied to its position in this method. Frames emitted inside loops reuse the same numbers
		/// on every iteration. Renumbering one branch changes how later renders are matched to the
		/// earlier ones.
		/// </summary>
		protected override void BuildRenderTree(
			Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder
		)
		{
			__builder.OpenElement(0, "div");
			__builder.AddAttribute(1, "class", "d-flex SheetContainer");
			// Any click that bubbles up to the outer container runs FinishAllEdits, which closes
			// name editing. Elements that must not close it stop the click's propagation.
			__builder.AddAttribute(
				2,
				"onclick",
				Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(
					this,
					FinishAllEdits
				)
			);
			__builder.OpenElement(3, "div");
			__builder.AddAttribute(4, "class", "PaperSheet d-flex flex-column");
			__builder.OpenElement(5, "div");
			__builder.AddAttribute(6, "class", "w-100 m-2 d-flex align-items-center");
			__builder.OpenElement(7, "div");
			// The name label and the name input are always both rendered. IsEditingName only swaps
			// the Hidden class between them, so the input keeps its element and value while
			// hidden.
			__builder.AddAttribute(
				8,
				"class",
				"HeaderName " + (IsEditingName ? "Hidden" : "")
			);
			__builder.AddAttribute(
				9,
				"onclick",
				Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(
					this,
					EditName
				)
			);
			// Without this, the click that starts editing would bubble to the container's
			// FinishAllEdits. That would set IsEditingName back to false at once and store the
			// change.
			Microsoft.AspNetCore.Components.Web.WebRenderTreeBuilderExtensions.AddEventStopPropagationAttribute(
				__builder,
				10,
				"onclick",
				true
			);
			__builder.AddContent(11, Player.CharacterName);
			__builder.CloseElement();
			__builder.AddMarkupContent(12, "\r\n\t\t\t\t");
			__builder.OpenElement(13, "input");
			__builder.AddAttribute(
				14,
				"class",
				"HeaderNameInput " + (!IsEditingName ? "Hidden" : "")
			);
			// Clicks inside the name input stay there, so placing the cursor in it does not end
			// the edit.
			Microsoft.AspNetCore.Components.Web.WebRenderTreeBuilderExtensions.AddEventStopPropagationAttribute(
				__builder,
				15,
				"onclick",
				true
			);
			// Leaving the input stores a "changed name" entry. A later click on the sheet also
			// ends editing through FinishAllEdits, which stores EditDetails, so one rename can
			// produce two stored entries.
			__builder.AddAttribute(
				16,
				"onfocusout",
				Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.FocusEventArgs>(
					this,
					UpdatePlayerName
				)
			);
			__builder.AddAttribute(
				17,
				"value",
				Microsoft.AspNetCore.Components.BindConverter.FormatValue(
					Player.CharacterName,
					null
				)
			);
			// The binder writes Player.CharacterName on the change event, which fires when the
			// user commits the value, not on every keystroke. The second argument is the current
			// value it formats against.
			__builder.AddAttribute(
				18,
				"onchange",
				Microsoft.AspNetCore.Components.EventCallback.Factory.CreateBinder(
					this,
					__value => Player.CharacterName = __value,
					Player.CharacterName,
					null
				)
			);
			// Marks "value" as the attribute the binder keeps updated, so the renderer treats the
			// browser's edits to it as current state rather than overwriting them.
			__builder.SetUpdatesAttributeName("value");
			__builder.CloseElement();
			__builder.AddMarkupContent(19, "\r\n\r\n\t\t\t\t");
			__builder.OpenElement(20, "div");
			__builder.AddAttribute(21, "class", "HeaderProfession");
			__builder.AddContent(22, " - ");
			__builder.AddContent(23, Player.Profession.ToUI());
			__builder.AddContent(24, " |");
			__builder.CloseElement();
			// Only an empty string shows the choose button. A null Motivation takes the else
			// branch and renders an empty header that still opens the selector when clicked.
			if (Player.Motivation == "")
			{
				__builder.OpenElement(25, "button");
				__builder.AddAttribute(26, "class", "btn btn-primary");
				__builder.AddAttribute(
					27,
					"onclick",
					Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(
						this,
						ChooseMotivation
					)
				);
				__builder.AddMarkupContent(28, "Elejir motivación");
				__builder.CloseElement();
			}
			else
			{
				__builder.OpenElement(29, "div");
				__builder.AddAttribute(30, "class", "HeaderMotivation");
				__builder.AddAttribute(
					31,
					"onclick",
					Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(
						this,
						ChooseMotivation
					)
				);
				__builder.AddContent(32, Player.Motivation);
				__builder.CloseElement();
			}
			__builder.CloseElement();
			__builder.AddMarkupContent(33, "\r\n\t\t\t");
			__builder.OpenElement(34, "div");
			__builder.AddAttribute(35, "class", "d-flex");
			__builder.OpenElement(36, "div");
			__builder.AddAttribute(37, "class", "PaperFirstColumn");
			// The distribution hint appears only while all six stats are zero. For example,
			// setting DEX to 1 hides it, even if the other five are still 0.
			if (
				Player.STR == 0
				&& Player.DEX == 0
				&& Player.CON == 0
				&& Player.INT == 0
				&& Player.WIS == 0
				&& Player.CHA == 0
			)
			{
				__builder.AddContent(38, new Microsoft.AspNetCore.Components.MarkupString("<div>Reparte +2 +1 +1 0 0 -1</div>"));
			}
			__builder.OpenElement(39, "div");
			__builder.AddAttribute(40, "class", "d-flex flex-column");
			__builder.OpenElement(41, "div");
			__builder.AddAttribute(42, "class", "d-flex w-100 align-items-center");
			// Every stat viewer gets UpdateUI, so a change to any stat makes this page re-render.
			__builder.OpenComponent<DungeonWorld.Controls.DW.StatViewer>(43);
			__builder.AddAttribute(44, "Stat", DWStats.STR);
			__builder.AddAttribute(
				45,
				"UpdateUI",
				Microsoft.AspNetCore.Components.EventCallback.Factory.Create(
					this,
					StateHasChanged
				)
			);
			__builder.CloseComponent();
			__builder.AddMarkupContent(46, "\r\n\t\t\t\t\t\t\t");
			__builder.OpenComponent<DungeonWorld.Controls.DW.StatViewer>(47);
			__builder.AddAttribute(48, "Stat", DWStats.DEX);
			__builder.AddAttribute(48, "UpdateUI", Microsoft.AspNetCore.Components.EventCallback.Factory.Create(this, StateHasChanged));
			__builder.CloseComponent();
			__builder.AddMarkupContent(49, "\r\n\t\t\t\t\t\t\t");
			__builder.OpenComponent<DungeonWorld.Controls.DW.StatViewer>(50);
			__builder.AddAttribute(51, "Stat", DWStats.CON);
			__builder.AddAttribute(51, "UpdateUI", Microsoft.AspNetCore.Components.EventCallback.Factory.Create(this, StateHasChanged));
			__builder.CloseComponent();
			__builder.CloseElement();
			__builder.AddMarkupContent(52, "\r\n\t\t\t\t\t\t");
			__builder.OpenElement(53, "div");
			__builder.AddAttribute(54, "class", "d-flex");
			__builder.OpenComponent<DungeonWorld.Controls.DW.StatViewer>(55);
			__builder.AddAttribute(56, "Stat", DWStats.INT);
			__builder.AddAttribute(56, "UpdateUI", Microsoft.AspNetCore.Components.EventCallback.Factory.Create(this, StateHasChanged));
			__builder.CloseComponent();
			__builder.AddMarkupContent(57, "\r\n\t\t\t\t\t\t\t");
			__builder.OpenComponent<DungeonWorld.Controls.DW.StatViewer>(58);
			__builder.AddAttribute(59, "Stat", DWStats.WIS);
			__builder.AddAttribute(59, "UpdateUI", Microsoft.AspNetCore.Components.EventCallback.Factory.Create(this, StateHasChanged));
			__builder.CloseComponent();
			__builder.AddMarkupContent(60, "\r\n\t\t\t\t\t\t\t");
			__builder.OpenComponent<DungeonWorld.Controls.DW.StatViewer>(61);
			__builder.AddAttribute(62, "Stat", DWStats.CHA);
			__builder.AddAttribute(62, "UpdateUI", Microsoft.AspNetCore.Components.EventCallback.Factory.Create(this, StateHasChanged));
			__builder.CloseComponent();
			__builder.CloseElement();
			__builder.CloseElement();
			__builder.AddMarkupContent(63, "\r\n\t\t\t\t\t");
			__builder.OpenElement(64, "div");
			__builder.AddAttribute(65, "class", "d-flex w-100 justify-content-center");
			__builder.OpenElement(66, "div");
			__builder.AddAttribute(67, "class", "ArmorOuter");
			__builder.AddMarkupContent(
				68,
				"<div class=\"ArmorTittle\">Armadura</div>\r\n\t\t\t\t\t\t\t"
			);
			// Armor input. The binder updates Player.Armor on change, and focus loss stores the
			// new value inside the description text.
			__builder.OpenElement(69, "input");
			__builder.AddAttribute(
				70,
				"onfocusout",
				Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.FocusEventArgs>(
					this,
					async () =>
					{
						await EditFinish($"Armadura = {Player.Armor}");
					}
				)
			);
			__builder.AddAttribute(
				71,
				"value",
				Microsoft.AspNetCore.Components.BindConverter.FormatValue(
					Player.Armor,
					null
				)
			);
			__builder.AddAttribute(
				72,
				"onchange",
				Microsoft.AspNetCore.Components.EventCallback.Factory.CreateBinder(
					this,
					__value => Player.Armor = __value,
					Player.Armor,
					null
				)
			);
			__builder.SetUpdatesAttributeName("value");
			__builder.CloseElement();
			__builder.CloseElement();
			__builder.AddMarkupContent(73, "\r\n\t\t\t\t\t\t");
			__builder.OpenElement(74, "div");
			__builder.AddAttribute(75, "class", "HealthOuter");
			__builder.OpenElement(76, "div");
			__builder.AddAttribute(77, "class", "d-flex");
			__builder.OpenElement(78, "input");
			// Current HP input, with the same bind-then-store-on-focus-loss pattern as armor.
			// MaxHP is shown beside it as plain text and cannot be edited here.
			__builder.AddAttribute(
				79,
				"onfocusout",
				Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.FocusEventArgs>(
					this,
					async () =>
					{
						await EditFinish(
							$"Actualizó sus PG a {Player.CurrentHP}"
						);
					}
				)
			);
			__builder.AddAttribute(
				80,
				"value",
				Microsoft.AspNetCore.Components.BindConverter.FormatValue(
					Player.CurrentHP,
					null
				)
			);
			__builder.AddAttribute(
				81,
				"onchange",
				Microsoft.AspNetCore.Components.EventCallback.Factory.CreateBinder(
					this,
					__value => Player.CurrentHP = __value,
					Player.CurrentHP,
					null
				)
			);
			__builder.SetUpdatesAttributeName("value");
			__builder.CloseElement();
			__builder.AddMarkupContent(82, "\r\n\t\t\t\t\t\t\t\t");
			__builder.OpenElement(83, "div");
			__builder.AddContent(84, "/");
			__builder.AddContent(85, Player.MaxHP);
			__builder.CloseElement();
			__builder.CloseElement();
			__builder.CloseElement();
			__builder.AddMarkupContent(86, "\r\n\t\t\t\t\t\t");
			__builder.OpenElement(87, "div");
			__builder.AddAttribute(88, "class", "DamageOuter");
			// Clicking the damage box asks Game to roll the player's damage die. The picture comes
			// from that die's ToImagePath, under the imgs/DW folder.
			__builder.AddAttribute(
				89,
				"onclick",
				Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(
					this,
					RequestRollDamage
				)
			);
			__builder.AddMarkupContent(
				90,
				"<div>Daño</div>\r\n\t\t\t\t\t\t\t"
			);
			__builder.OpenElement(91, "img");
			__builder.AddAttribute(
				92,
				"src",
				"imgs/DW/" + Player.Damage.ToImagePath()
			);
			__builder.AddAttribute(93, "width", "65");
			__builder.CloseElement();
			__builder.CloseElement();
			__builder.CloseElement();
			__builder.AddMarkupContent(94, "\r\n\t\t\t\t\t");
			__builder.OpenElement(95, "div");
			__builder.AddAttribute(96, "class", "d-flex flex-column w-100");
			__builder.OpenElement(97, "div");
			__builder.AddAttribute(98, "class", "d-flex align-items-center gap-1");
			__builder.OpenComponent<DungeonWorld.Controls.UrbanShadows.RedCheckBox>(
				99
			);
			__builder.AddAttribute(
				100,
				"Style",
				DungeonWorld.Controls.UrbanShadows.RedCheckBox.Styles.Transparent
			);
			__builder.AddAttribute(101, "Value", Player.IsWeak);
			// The handler flips the flag before storing, so the description carries the new value.
			// For example, IsWeak false becomes true and is stored as "Cambió débil True".
			__builder.AddAttribute(
				102,
				"Clicked",
				Microsoft.AspNetCore.Components.EventCallback.Factory.Create(
					this,
					async () =>
					{
						Player.IsWeak = !Player.IsWeak;
						await EditFinish($"Cambió débil {Player.IsWeak}");
					}
				)
			);
			__builder.CloseComponent();
			__builder.AddMarkupContent(103, "\r\n\t\t\t\t\t\t\t");
			__builder.AddMarkupContent(
				104,
				"<div>Débil: desventaja en FUE y DES</div>"
			);
			__builder.CloseElement();
			__builder.AddMarkupContent(105, "\r\n\t\t\t\t\t\t");
			__builder.OpenElement(106, "div");
			__builder.AddAttribute(107, "class", "d-flex align-items-center gap-1");
			__builder.OpenComponent<DungeonWorld.Controls.UrbanShadows.RedCheckBox>(
				108
			);
			__builder.AddAttribute(
				109,
				"Style",
				DungeonWorld.Controls.UrbanShadows.RedCheckBox.Styles.Transparent
			);
			__builder.AddAttribute(110, "Value", Player.IsStun);
			// Same toggle-then-store pattern for the stunned condition.
			__builder.AddAttribute(
				111,
				"Clicked",
				Microsoft.AspNetCore.Components.EventCallback.Factory.Create(
					this,
					async () =>
					{
						Player.IsStun = !Player.IsStun;
						await EditFinish($"Cambió Aturdido {Player.IsStun}");
					}
				)
			);
			__builder.CloseComponent();
			__builder.AddMarkupContent(112, "\r\n\t\t\t\t\t\t\t");
			__builder.AddMarkupContent(
				113,
				"<div>Aturdido: desventaja en INT y SAB</div>"
			);
			__builder.CloseElement();
			__builder.AddMarkupContent(114, "\r\n\t\t\t\t\t\t");
			__builder.OpenElement(115, "div");
			__builder.AddAttribute(116, "class", "d-flex align-items-center gap-1");
			__builder.OpenComponent<DungeonWorld.Controls.UrbanShadows.RedCheckBox>(
				117
			);
			__builder.AddAttribute(
				118,
				"Style",
				DungeonWorld.Controls.UrbanShadows.RedCheckBox.Styles.Transparent
			);
			__builder.AddAttribute(119, "Value", Player.IsMiserable);
			// Same toggle-then-store pattern for the miserable condition.
			__builder.AddAttribute(
				120,
				"Clicked",
				Microsoft.AspNetCore.Components.EventCallback.Factory.Create(
					this,
					async () =>
					{
						Player.IsMiserable = !Player.IsMiserable;
						await EditFinish($"Cambió miserable {Player.IsMiserable}");
					}
				)
			);
			__builder.CloseComponent();
			__builder.AddMarkupContent(121, "\r\n\t\t\t\t\t\t\t");
			__builder.AddMarkupContent(
				122,
				"<div>Miserable: desventaja en CON y CAR</div>"
			);
			__builder.CloseElement();
			__builder.AddMarkupContent(
				123,
				"\r\n\t\t\t\t\t\t<div class=\"Separator\"></div>"
			);
			__builder.CloseElement();
			__builder.AddMarkupContent(124, "\r\n\t\t\t\t\t");
			__builder.OpenElement(125, "div");
			__builder.AddAttribute(126, "class", "d-flex flex-column align-items-center w-100");
			// Experience track. The whole Player goes along with the points, so the viewer can act
			// on the sheet itself.
			__builder.OpenComponent<DungeonWorld.Controls.DW.PointsViewer>(127);
			__builder.AddAttribute(128, "NonFixedWidth", true);
			__builder.AddAttribute(129, "points", Player.PX);
			__builder.AddAttribute(130, "Player", Player);
			__builder.CloseComponent();
			__builder.AddMarkupContent(
				131,
				"\r\n\t\t\t\t\t\t"
			);
			__builder.AddMarkupContent(
				132,
				"<div class=\"comment\">\r\n\t\t\t\t\t\t\tGasta 1PX para añadir +1 a una tirada después de tirar.\r\n\t\t\t\t\t\t</div>\r\n\t\t\t\t\t\t"
			);
			__builder.AddMarkupContent(
				133,
				"<div class=\"comment\">\r\n\t\t\t\t\t\t\tGasta 5PX para elegir un avance\r\n\t\t\t\t\t\t</div>\r\n\t\t\t\t\t\t<div class=\"Separator\"></div>"
			);
			__builder.CloseElement();
			__builder.AddMarkupContent(134, "\r\n\t\t\t\t\t");
			__builder.OpenElement(135, "div");
			__builder.AddAttribute(136, "class", "d-flex flex-column align-items-center w-100");
			// One row per track. Each row gets a button: only the last row gets the green add
			// button, and every earlier row gets a red remove button.
			for (int i = 0; i < Player.Tracks.Count; i++)
			{
				// Copying the element into a loop-local gives each row's remove handler its own
				// track. Capturing i instead would read the final loop value when the click
				// happens.
				var track = Player.Tracks[i];
				__builder.OpenElement(137, "div");
				__builder.AddAttribute(138, "class", "d-flex align-items-center");
				__builder.OpenComponent<DungeonWorld.Controls.DW.PointsViewer>(
					139
				);
				__builder.AddAttribute(140, "points", track);
				__builder.AddAttribute(141, "Player", Player);
				__builder.CloseComponent();
				// With an empty Tracks list the loop body never runs, so no add button is drawn
				// and no track can be added from this page.
				if (i == Player.Tracks.Count - 1)
				{
					__builder.OpenElement(142, "div");
					__builder.AddAttribute(143, "class", "TrackButton");
					__builder.AddAttribute(144, "style", "background: green;");
					// Stopping propagation keeps track clicks from reaching the container's
					// FinishAllEdits.
					Microsoft.AspNetCore.Components.Web.WebRenderTreeBuilderExtensions.AddEventStopPropagationAttribute(
						__builder,
						145,
						"onclick",
						true
					);
					__builder.AddAttribute(
						146,
						"onclick",
						Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(
							this,
							async () =>
							{
								// Appends a new track titled "Track" and stores the sheet. A
								// callback created with this re-renders the page when it finishes,
								// so the new row then appears with the add button.
								Player.Tracks.Add(
									new Points { Tittle = "Track" }
								);
								await Game.StoreChangesOn(
									Player,
									"añadió un track"
								);
							}
						)
					);
					__builder.AddMarkupContent(
						147,
						"\r\n\t\t\t\t\t\t\t\t\t\t+\r\n\t\t\t\t\t\t\t\t\t"
					);
					__builder.CloseElement();
				}
				else
				{
					__builder.OpenElement(148, "div");
					__builder.AddAttribute(149, "class", "TrackButton");
					__builder.AddAttribute(150, "style", " background: red;  ");
					Microsoft.AspNetCore.Components.Web.WebRenderTreeBuilderExtensions.AddEventStopPropagationAttribute(
						__builder,
						151,
						"onclick",
						true
					);
					__builder.AddAttribute(
						152,
						"onclick",
						Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(
							this,
							async () =>
							{
								// RemoveTrack already removes the track, stores the sheet and
								// re-renders. This handler then stores once more with a generic
								// description.
								await RemoveTrack(track);
								await Game.StoreChangesOn(
									Player,
									"eliminó un track"
								);
							}
						)
					);
					__builder.AddMarkupContent(
						153,
						"\r\n\t\t\t\t\t\t\t\t\t\tx\r\n\t\t\t\t\t\t\t\t\t"
					);
					__builder.CloseElement();
				}

				__builder.CloseElement();
			}

			__builder.AddContent(
				154,
				new Microsoft.AspNetCore.Components.MarkupString(
					"<div class=\"Separator\"></div>"
				)
			);
			__builder.CloseElement();
			__builder.AddMarkupContent(155, "\r\n\t\t\t\t\t");
			// Physical description textarea. The binder updates the text on change, and focus loss
			// stores the sheet.
			__builder.OpenElement(156, "textarea");
			__builder.AddAttribute(157, "class", "SmallThingsTextArea");
			__builder.AddAttribute(158, "style", "border:none; height:100px;");
			__builder.AddAttribute(
				159,
				"onfocusout",
				Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.FocusEventArgs>(
					this,
					async () =>
					{
						await Game.StoreChangesOn(
							Player,
							"Modificó sus aspecto físico"
						);
					}
				)
			);
			__builder.AddAttribute(
				160,
				"value",
				Microsoft.AspNetCore.Components.BindConverter.FormatValue(
					Player.PhysicialDescription,
					null
				)
			);
			__builder.AddAttribute(
				161,
				"onchange",
				Microsoft.AspNetCore.Components.EventCallback.Factory.CreateBinder(
					this,
					__value => Player.PhysicialDescription = __value,
					Player.PhysicialDescription,
					null
				)
			);
			__builder.SetUpdatesAttributeName("value");
			__builder.CloseElement();
			__builder.AddMarkupContent(
				162,
				"\r\n\t\t\t\t\t<div class=\"Separator\"></div>\r\n\t\t\t\t\t"
			);
			__builder.AddContent(
				163,
				new Microsoft.AspNetCore.Components.MarkupString(
					"<div class=\"PaperSheetSubTittle w-100\">Agenda</div>"
				)
			);
			__builder.AddMarkupContent(
				164,
				"\r\n\t\t\t\t\t"
			);
			__builder.AddContent(
				165,
				new Microsoft.AspNetCore.Components.MarkupString(
					"<div class=\"d-flex flex-column w-100 ps-3\" style=\"font-family: 'Roboto'; font-size: 12px;\"><div>\r\n\t\t\t\t\t\t\tRepresentar un personaje atractivo<br>\r\n\t\t\t\t\t\t\tInteractuar con el mundo ficticio<br>\r\n\t\t\t\t\t\t\tJugar para descubrir qué sucede\r\n\t\t\t\t\t\t</div></div>"
				)
			);
			__builder.CloseElement();
			__builder.AddMarkupContent(166, "\r\n\t\t\t\t");
			__builder.OpenElement(167, "div");
			__builder.AddAttribute(168, "class", "flex-grow-1 h-100 px-3");
			__builder.AddAttribute(169, "style", "max-width: 400px;");
			__builder.OpenElement(170, "div");
			__builder.AddAttribute(171, "class", "d-flex align-items-center justify-content-between");
			__builder.AddMarkupContent(
				172,
				"<div class=\"PaperSheetTittle\">Equipo</div>\r\n\t\t\t\t\t\t"
			);
			__builder.OpenElement(173, "div");
			// One box per unit of MaxLoad; the first Load boxes are ticked. For example, MaxLoad 5
			// and Load 3 gives three ticked diamonds out of five. Load 7 ticks all five and turns
			// them red, and the two units over the limit get no boxes of their own.
			for (int i = 0; i < Player.MaxLoad; i++)
			{
				__builder.OpenComponent<
					DungeonWorld.Controls.UrbanShadows.RedCheckBox
				>(
				174
			);
				__builder.AddAttribute(
					175,
					"Style",
					Player.Load > Player.MaxLoad
						? DungeonWorld.Controls.UrbanShadows.RedCheckBox.Styles.RED
						: DungeonWorld.Controls.UrbanShadows.RedCheckBox.Styles.Diamond
				);
				__builder.AddAttribute(176, "Value", (i < Player.Load));
				__builder.CloseComponent();
			}

			__builder.CloseElement();
			__builder.CloseElement();
			// Each equipment group renders only when Equip and that list exist and the list is not
			// empty. A missing group just leaves no section.
			if (Player.Equip != null && Player.Equip.GoodWeapons != null && Player.Equip.GoodWeapons.Count > 0)
			{
				__builder.AddContent(
					177,
					new Microsoft.AspNetCore.Components.MarkupString(
						"<div class=\"PaperSheetSubTittle\">\r\n\t\t\t\t\t\t\tArmas buenas (+1 daño)\r\n\t\t\t\t\t\t</div>\r\n\t\t\t\t\t\t"
					)
				);
				__builder.OpenElement(178, "div");
				__builder.AddAttribute(179, "class", "ItemPack");
				foreach (EquipementItem item in Player.Equip.GoodWeapons)
				{
					// Each item viewer gets the whole Player and a callback that re-renders this
					// page, so changes made inside the viewer show up elsewhere on the sheet, such
					// as the load boxes.
					__builder.OpenComponent<DungeonWorld.Controls.DW.ItemViewer>(
					180
				);
					__builder.AddAttribute(181, "Player", Player);
					__builder.AddAttribute(182, "Item", item);
					__builder.AddAttribute(
						183,
						"UpdateUI",
						Microsoft.AspNetCore.Components.EventCallback.Factory.Create(
							this,
							() =>
							{
								StateHasChanged();
							}
						)
					);
					__builder.CloseComponent();
				}

				__builder.CloseElement();
			}
			if (Player.Equip != null && Player.Equip.ArmorItems != null && Player.Equip.ArmorItems.Count > 0)
			{
				__builder.OpenElement(184, "div");
				__builder.AddAttribute(185, "class", "ItemPack");
				foreach (EquipementItem item in Player.Equip.ArmorItems)
				{
					__builder.OpenComponent<DungeonWorld.Controls.DW.ItemViewer>(
					186
				);
					__builder.AddAttribute(187, "Player", Player);
					__builder.AddAttribute(188, "Item", item);
					__builder.AddAttribute(
						189,
						"UpdateUI",
						Microsoft.AspNetCore.Components.EventCallback.Factory.Create(
							this,
							() =>
							{
								StateHasChanged();
							}
						)
					);
					__builder.CloseComponent();
				}

				__builder.CloseElement();
			}
			if (Player.Equip != null && Player.Equip.OtherItems != null && Player.Equip.OtherItems.Count > 0)
			{
				__builder.OpenElement(190, "div");
				__builder.AddAttribute(191, "class", "ItemPack");
				foreach (EquipementItem item in Player.Equip.OtherItems)
				{
					__builder.OpenComponent<DungeonWorld.Controls.DW.ItemViewer>(
					192
				);
					__builder.AddAttribute(193, "Player", Player);
					__builder.AddAttribute(194, "Item", item);
					__builder.AddAttribute(
						195,
						"UpdateUI",
						Microsoft.AspNetCore.Components.EventCallback.Factory.Create(
							this,
							() =>
							{
								StateHasChanged();
							}
						)
					);
					__builder.CloseComponent();
				}

				__builder.CloseElement();
			}
			if (Player.Equip != null && Player.Equip.Misc != null && Player.Equip.Misc.Count > 0)
			{
				__builder.OpenElement(196, "div");
				__builder.AddAttribute(197, "class", "ItemPack");
				foreach (EquipementItem item in Player.Equip.Misc)
				{
					__builder.OpenComponent<DungeonWorld.Controls.DW.ItemViewer>(
					198
				);
					__builder.AddAttribute(199, "Player", Player);
					__builder.AddAttribute(200, "Item", item);
					__builder.AddAttribute(
						201,
						"UpdateUI",
						Microsoft.AspNetCore.Components.EventCallback.Factory.Create(
							this,
							() =>
							{
								StateHasChanged();
							}
						)
					);
					__builder.CloseComponent();
				}

				__builder.CloseElement();
			}
			// Things and MoreThings are drawn side by side, and only when both are present; if
			// either is null, neither is shown.
			if (Player.Equip != null && Player.Equip.Things != null && Player.Equip.MoreThings != null)
			{
				__builder.OpenElement(202, "div");
				__builder.AddAttribute(203, "class", "ItemPack flex-row justify-content-evenly");
				__builder.OpenComponent<DungeonWorld.Controls.DW.ItemViewer>(
				204
			);
				__builder.AddAttribute(205, "Player", Player);
				__builder.AddAttribute(206, "Item", Player.Equip.Things);
				__builder.AddAttribute(
					207,
					"UpdateUI",
					Microsoft.AspNetCore.Components.EventCallback.Factory.Create(
						this,
						() =>
						{
							StateHasChanged();
						}
					)
				);
				__builder.CloseComponent();
				__builder.AddMarkupContent(
					208,
					"\r\n\t\t\t\t\t\t\t"
				);
				__builder.OpenComponent<DungeonWorld.Controls.DW.ItemViewer>(
				209
			);
				__builder.AddAttribute(210, "Player", Player);
				__builder.AddAttribute(
					211,
					"Item",
					Player.Equip.MoreThings
				);
				__builder.AddAttribute(
					212,
					"UpdateUI",
					Microsoft.AspNetCore.Components.EventCallback.Factory.Create(
						this,
						() =>
						{
							StateHasChanged();
						}
					)
				);
				__builder.CloseComponent();
				__builder.CloseElement();
			}
			// These items are the only ones rendered with IsEditable and full width.
			if (Player.Equip != null && Player.Equip.EditableItems != null && Player.Equip.EditableItems.Count > 0)
			{
				__builder.AddContent(
					213,
					new Microsoft.AspNetCore.Components.MarkupString(
						"<div class=\"PaperSheetSubTittle\">Otros <span style=\"font-size:14px;\">(Cuerda, antorchas, palanca, cosas pequeñas)</span></div>\r\n\t\t\t\t\t\t"
					)
				);
				__builder.OpenElement(214, "div");
				__builder.AddAttribute(215, "class", "ItemPack");
				foreach (EquipementItem item in Player.Equip.EditableItems)
				{
					__builder.OpenComponent<DungeonWorld.Controls.DW.ItemViewer>(
					216
				);
					__builder.AddAttribute(217, "Wide100", true);
					__builder.AddAttribute(218, "Player", Player);
					__builder.AddAttribute(219, "Item", item);
					__builder.AddAttribute(220, "IsEditable", true);
					__builder.AddAttribute(
						221,
						"UpdateUI",
						Microsoft.AspNetCore.Components.EventCallback.Factory.Create(
							this,
							() =>
							{
								StateHasChanged();
							}
						)
					);
					__builder.CloseComponent();
				}

				__builder.CloseElement();
			}
			__builder.OpenElement(222, "div");
			__builder.AddAttribute(223, "class", "border-dark w-100");
			__builder.AddMarkupContent(
				224,
				"<div class=\"PaperSheetSubTittle\">Cosas pequeñas</div>"
			);
			// The "small things" header always appears, but the textarea needs Equip because it
			// binds to Equip.SmallThings.
			if (Player.Equip != null)
			{
				__builder.OpenElement(225, "textarea");
				__builder.AddAttribute(226, "class", "SmallThingsTextArea");
				__builder.AddAttribute(
					227,
					"onfocusout",
					Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.FocusEventArgs>(
						this,
						async () =>
						{
							await Game.StoreChangesOn(
								Player,
								"Modificó sus bolsillos"
							);
						}
					)
				);
				__builder.AddAttribute(
					228,
					"value",
					Microsoft.AspNetCore.Components.BindConverter.FormatValue(
						Player.Equip.SmallThings,
						null
					)
				);
				__builder.AddAttribute(
					229,
					"onchange",
					Microsoft.AspNetCore.Components.EventCallback.Factory.CreateBinder(
						this,
						__value => Player.Equip.SmallThings = __value,
						Player.Equip.SmallThings,
						null
					)
				);
				__builder.SetUpdatesAttributeName("value");
				__builder.CloseElement();
			}
			__builder.CloseElement();
			__builder.AddMarkupContent(230, "\r\n\t\t\t\t\t");
			__builder.AddContent(
				231,
				new Microsoft.AspNetCore.Components.MarkupString(
					"<div class=\"PaperSheetSubTittle w-100\">PRINCIPIOS</div>"
				)
			);
			__builder.AddMarkupContent(232, "\r\n\t\t\t\t\t");
			__builder.AddContent(
				233,
				new Microsoft.AspNetCore.Components.MarkupString(
					"<div class=\"d-flex flex-column ps-2\" style=\"font-family: 'Roboto'; font-size: 12px;\"><div>\r\n\t\t\t\t\t\t\tComenzar y terminar en la ficción<br>\r\n\t\t\t\t\t\t\tMostrarnos lo que es importante para ti<br>\r\n\t\t\t\t\t\t\tEstablecer conexiones con otros personajes<br>\r\n\t\t\t\t\t\t\tSer audaz y tomar riesgos<br>\r\n\t\t\t\t\t\t\tAceptar la dificultad, el contratiempo y el fracaso<br>\r\n\t\t\t\t\t\t\tContribuir a su parte del mundo<br>\r\n\t\t\t\t\t\t\tConstruir sobre lo que otros han dicho<br>\r\n\t\t\t\t\t\t\tDar a otros la oportunidad de brillar<br>\r\n\t\t\t\t\t\t\tContribuir a la conversación: prestar atención, hacer preguntas y ofrecer sugerencias<br></div></div>"
				)
			);
			__builder.CloseElement();
			__builder.CloseElement();
			__builder.CloseElement();
			__builder.AddMarkupContent(234, "\r\n\r\n\t\t");
			__builder.OpenElement(235, "div");
			__builder.AddAttribute(236, "class", "MovementsArea flex-grow-1 d-flex");
			__builder.OpenElement(237, "div");
			__builder.AddAttribute(238, "class", "MovementsColum");
			// A missing background shows a choose button. Once one is set, the background viewer's
			// edit button reopens the same selector.
			if (Player.Background == null)
			{
				__builder.OpenElement(239, "button");
				__builder.AddAttribute(240, "class", "btn btn-primary");
				__builder.AddAttribute(
					241,
					"onclick",
					Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(
						this,
						ChooseBackground
					)
				);
				__builder.AddContent(242, "Elejir Trasfondo");
				__builder.CloseElement();
			}
			else
			{
				__builder.OpenElement(243, "div");
				__builder.OpenComponent<BackgroundViewer>(
				244
			);
				__builder.AddAttribute(245, "AllowEdit", true);
				__builder.AddAttribute(
					246,
					"Background",
					Player.Background
				);
				__builder.AddAttribute(
					247,
					"EditButtonClicked",
					Microsoft.AspNetCore.Components.EventCallback.Factory.Create(
						this,
						ChooseBackground
					)
				);
				__builder.AddAttribute(248, "ShowEditButton", true);
				__builder.CloseComponent();
				__builder.CloseElement();
			}
			__builder.OpenElement(249, "div");
			__builder.AddAttribute(250, "class", "MovementsGroup");
			__builder.OpenElement(251, "div");
			__builder.AddAttribute(
				252,
				"class",
				"MovementsGroupTittle"
			);
			__builder.AddContent(253, "Movimientos de ");
			__builder.AddContent(254, Player.Profession.ToUI());
			__builder.CloseElement();
			// Base class moves, resolved in OnInitializedAsync from the player's class movement
			// IDs.
			foreach (IMovement movement in ClassMovements)
			{
				__builder.OpenComponent<DungeonWorld.Controls.UrbanShadows.MovementViewer>(255);
				__builder.AddAttribute(256, "Movement", movement);
				__builder.CloseComponent();
			}

			__builder.CloseElement();
			__builder.AddMarkupContent(
				257,
				"\r\n\t\t\t\t"
			);
			__builder.OpenElement(258, "div");
			__builder.AddAttribute(259, "class", "MovementsGroup");
			__builder.OpenElement(260, "div");
			__builder.AddAttribute(
				261,
				"class",
				"MovementsGroupTittle d-flex align-items-center"
			);
			__builder.AddMarkupContent(262, "\r\n\t\t\t\t\t\tMovimientos de ");
			__builder.AddContent(263, Player.Profession.ToUI());
			__builder.AddMarkupContent(264, " Avanzados\r\n\t\t\t\t\t\t");
			__builder.OpenElement(265, "img");
			__builder.AddAttribute(266, "src", "imgs/DW/editIcon.png");
			// The edit icon opens the advanced move selector for the player's profession.
			__builder.AddAttribute(
				267,
				"onclick",
				Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(
					this,
					AdvancedMovementsSelector
				)
			);
			__builder.CloseElement();
			__builder.CloseElement();
			// AvancedClassMovements is filled from the player's chosen advanced moves when the page
			// starts, and rebuilt by ToggleMovment.
			foreach (IMovement movement in AvancedClassMovements)
			{
				__builder.OpenComponent<DungeonWorld.Controls.UrbanShadows.MovementViewer>(268);
				__builder.AddAttribute(269, "Movement", movement);
				__builder.CloseComponent();
			}

			__builder.CloseElement();
			__builder.CloseElement();
			__builder.AddMarkupContent(
				270,
				"\r\n\t\t\t"
			);
			__builder.OpenElement(271, "div");
			__builder.AddAttribute(272, "class", "MovementsColum");
			__builder.OpenElement(273, "div");
			__builder.AddAttribute(274, "class", "MovementsGroup");
			__builder.AddMarkupContent(275,
				"<div class=\"MovementsGroupTittle\">Movimientos comunes</div>");
			// Common moves come first; an empty title row separates them from the general advanced
			// moves. Both lists are built once, when the page starts.
			foreach (IMovement movement in BasicMovements)
			{
				__builder.OpenComponent<
					DungeonWorld.Controls.UrbanShadows.MovementViewer
				>(
					276
				);
				__builder.AddAttribute(277, "Movement", movement);
				__builder.CloseComponent();
			}
			__builder.AddMarkupContent(278,
								"<div class=\"MovementsGroupTittle\"></div>");
			foreach (IMovement movement in AdvancedMovements)
			{
				__builder.OpenComponent<
					DungeonWorld.Controls.UrbanShadows.MovementViewer
				>(
					279
				);
				__builder.AddAttribute(280, "Movement", movement);
				__builder.CloseComponent();
			}
			__builder.CloseElement();
			__builder.CloseElement();
			__builder.CloseElement();
			__builder.CloseElement();
			// Overlay for the selectors. Clicking the backdrop returns to the plain sheet without
			// choosing anything.
			if (CurrentState != States.Character)
			{
				__builder.OpenElement(281, "div");
				__builder.AddAttribute(282, "class", "SelectorOuter");
				__builder.AddAttribute(
					283,
					"onclick",
					Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(
						this,
						CloseSelection
					)
				);
				if (CurrentState == States.StringSelector)
				{
					__builder.OpenElement(284, "div");
					__builder.AddAttribute(285, "class", "Selector StringSelector");
					// The panel stops clicks from reaching the backdrop, so clicking inside the
					// list does not close it. Items' own handlers still run.
					Microsoft.AspNetCore.Components.Web.WebRenderTreeBuilderExtensions.AddEventStopPropagationAttribute(
						__builder,
						286,
						"onclick",
						true
					);
					foreach (string s in
						StringsForStringSelector)
					{
						__builder.OpenElement(287, "div");
						__builder.AddAttribute(
							288,
							"class",
							"StringSelectorItem"
						);
						// Each string item captures its own s from the foreach, so the click
						// passes the string that was shown.
						__builder.AddAttribute(
							289,
							"onclick",
							Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(
								this,
								async () =>
								{
									await StringSelected(s);
								}
							)
						);
						__builder.AddContent(290, s);
						__builder.CloseElement();
					}

					__builder.CloseElement();
				}
				else if (CurrentState == States.BackgroundSelector)
				{
					__builder.OpenElement(291, "div");
					__builder.AddAttribute(292, "class", "Selector BackgroundSelector");
					Microsoft.AspNetCore.Components.Web.WebRenderTreeBuilderExtensions.AddEventStopPropagationAttribute(
						__builder,
						293,
						"onclick",
						true
					);
					foreach (
						ObmeRa.Shared.DW.Background
							b in BackgroundsForBackgroundSelector
					)
					{
						__builder.OpenElement(294, "div");
						__builder.AddAttribute(
							295,
							"class",
							"BackgroundSelectorItem"
						);
						__builder.OpenComponent<BackgroundViewer>(
														296
													);
						__builder.AddAttribute(297, "Background", b);
						// Picking a background sets it on the player, stores the sheet and closes
						// the overlay.
						__builder.AddAttribute(
							298,
							"BackgroundClicked",
							Microsoft.AspNetCore.Components.EventCallback.Factory.Create(
								this,
								async () => { await BackgroundSelected(b); }
							)
						);
						__builder.CloseComponent();
						__builder.CloseElement();
					}

					__builder.CloseElement();
				}
				else if (CurrentState == States.MovementSelector)
				{
					__builder.OpenElement(299, "div");
					__builder.AddAttribute(300, "class", "Selector BackgroundSelector");
					Microsoft.AspNetCore.Components.Web.WebRenderTreeBuilderExtensions.AddEventStopPropagationAttribute(
						__builder,
						301,
						"onclick",
						true
					);
					foreach (
						DWMovement
							m in MovmentsForAdvancedSelector
					)
					{
						__builder.OpenElement(302, "div");
						__builder.AddAttribute(
							303,
							"class",
							"MovementInSelectorItem  d-flex"
						);
						__builder.OpenComponent<
							DungeonWorld.Controls.UrbanShadows.MovementViewer
						>(
							304
						);
						__builder.AddAttribute(305, "Movement", m);
						__builder.CloseComponent();
						// The icon depends on whether the move is already chosen: a delete icon if
						// it is, an add icon if not. Both run ToggleMovment, which flips the
						// membership.
						if (Player.ClassAdvancedMovments.Contains(m.ID))
						{
							__builder.OpenElement(306, "img");
							__builder.AddAttribute(
								307,
								"src",
								"imgs/US/DeleteIcon.svg"
							);
							Microsoft.AspNetCore.Components.Web.WebRenderTreeBuilderExtensions.AddEventStopPropagationAttribute(
								__builder,
								308,
								"onclick",
								true
							);
							__builder.AddAttribute(
								309,
								"onclick",
								Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(
									this,
									async () =>
									{
										await ToggleMovment(m);
									}
								)
							);
							__builder.CloseElement();
						}
						else
						{
							__builder.OpenElement(310, "img");
							__builder.AddAttribute(311, "src", "imgs/US/Add.svg");
							Microsoft.AspNetCore.Components.Web.WebRenderTreeBuilderExtensions.AddEventStopPropagationAttribute(
								__builder,
								312,
								"onclick",
								true
							);
							__builder.AddAttribute(
								313,
								"onclick",
								Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(
									this,
									async () =>
									{
										await ToggleMovment(m);
									}
								)
							);
							__builder.CloseElement();
						}

						__builder.CloseElement();
					}

					__builder.CloseElement();
				}

				__builder.CloseElement();
			}
		}

		/// <summary>
		/// Shows the name input and records the description that FinishAllEdits stores when editing
		/// ends.
		/// </summary>
		void EditName()
		{
			IsEditingName = true;
			EditDetails = "Modificó su nombre";
		}

		/// <summary>
		/// Removes the first entry in Tracks that matches the given track and stores the sheet. If
		/// nothing matches, Remove returns false and the store still happens.
		/// </summary>
		async Task RemoveTrack(Points track)
		{
			Player.Tracks.Remove(track);
			await Game.StoreChangesOn(Player, "Eliminó " + track.Tittle);
			StateHasChanged();
		}

		/// <summary>
		/// Runs on every click that bubbles to the container, but does nothing unless the name is
		/// being edited. Then it hides the input and stores EditDetails.
		/// </summary>
		async Task FinishAllEdits()
		{
			if (IsEditingName)
			{
				IsEditingName = false;
				await Game.StoreChangesOn(Player, EditDetails);
			}
		}

		/// <summary>
		/// Starts on Character so the page first appears with no overlay.
		/// </summary>
		private States CurrentState = States.Character;
		List<IMovement> BasicMovements = new();
		List<IMovement> AdvancedMovements = new();
		List<IMovement> ClassMovements = new();
		List<IMovement> AvancedClassMovements = new();
		/// <summary>
		/// Holds the exact delegate added to Game.ShowRol, so DisposeAsync can remove that same
		/// delegate.
		/// </summary>
		EventHandler<RollMessage> RollToast;
		bool IsEditingName = false;

		/// <summary>
		/// Loads the requested owner's sheet, builds the movement lists shown on it and subscribes to roll
		/// notifications from the players.
		/// </summary>
		protected override async Task OnInitializedAsync()
		{
			// Asks Game to load the sheet for the requested name. The loops below read Player's
			// movement IDs right after this call.
			Game.LoadSheetOf(RequestedPlayerName);
			BasicMovements.Clear();
			// The common and advanced common lists are cleared and refilled from the shared
			// movement reference in its own order.
			foreach (
				DWMovementIDs id in DWMovementsService
					.DWMovsReference
					.BasicMovements
			)
			{
				BasicMovements.Add(DWMovementsService.DWMovsReference.GetMovement(id));
			}

			AdvancedMovements.Clear();
			foreach (
				DWMovementIDs id in DWMovementsService
					.DWMovsReference
					.AdvancedMovements
			)
			{
				AdvancedMovements.Add(DWMovementsService.DWMovsReference.GetMovement(id));
			}

			ClassMovements.Clear();
			foreach (
				DWMovementIDs id in Player.ClassMovments
			)
			{
				// Class movement IDs with no matching movement are skipped, so a lookup that
				// returns null adds nothing to the list.
				DWMovement? m = DWMovementsService
					.DWMovsReference
					.GetMovement(id);
				if (m != null)
				{
					ClassMovements.Add(m);
				}
			}

			AvancedClassMovements.Clear();
			// Chosen advanced moves are looked up in the order the player picked them;
			// ToggleMovment repeats this rebuild.
			foreach (DWMovementIDs id in Player.ClassAdvancedMovments)
			{
				AvancedClassMovements.Add(DWMovementsService.DWMovsReference.GetMovement(id));
			}

			// Damage rolls always show a success toast. For other rolls, 10 or more is a success,
			// 7 to 9 a warning, and anything lower an error. For example, a result of 8 shows
			// "name : 8 message" as a warning.
			Game.ShowRol += RollToast = (object? o, RollMessage s) =>
			{
				if (s.isDamage)
				{
					toastService.ShowSuccess(s.PlayerName + " : " + s.Result + " " + s.CustomMessage);
				}
				else
				{
					if (s.Result >= 10)
					{
						toastService.ShowSuccess(s.PlayerName + " : " + s.Result + " " + s.CustomMessage);

					}
					else if (s.Result >= 7)
					{
						toastService.ShowWarning(s.PlayerName + " : " + s.Result + " " + s.CustomMessage);
					}
					else
					{
						toastService.ShowError(s.PlayerName + " : " + s.Result + " " + s.CustomMessage);
					}
				}
			};

			// The messaging client starts last, after the roll handler is in place.
			await messages.Init(new Guid().ToString());
		}
		async Task Connect()
		{
		}

		/// <summary>
		/// Stores the sheet with the given description. The armor, HP and condition handlers all go
		/// through here.
		/// </summary>
		async Task EditFinish(string details)
		{
			await Game.StoreChangesOn(Player, details);
		}

		async Task ArmorEditFinished()
		{
			await Game.StoreChangesOn(
				Player,
				$"Cambió su armadura a {Player.Armor}"
			);
		}
		/// <summary>
		/// Builds the description from the name already written by the binder.
		/// </summary>
		async Task UpdatePlayerName()
		{
			await Game.StoreChangesOn(
				Player,
				"Cambió su nombre a " + Player.CharacterName
			);
		}
		/// <summary>
		/// Called from StringSelected after Motivation has been set, so the description carries the
		/// new value.
		/// </summary>
		async Task UpdateMotivation()
		{
			await Game.StoreChangesOn(
				Player,
				"Cambió su motivación a " + Player.Motivation
			);
		}


		/// <summary>
		/// Stores the sheet with EditableStringTopic as the description.
		/// </summary>
		async Task ExternalStringEditFinished()
		{
			await Game.StoreChangesOn(Player, EditableStringTopic);
		}

		void StartStringEditing(ref string ToEdit, string why)
		{
		}

		/// <summary>
		/// Asks the reference for the profession's advanced move IDs, looks each one up, then opens
		/// the movement selector.
		/// </summary>
		void AdvancedMovementsSelector()
		{
			List<DWMovementIDs> movements = DWMovementsService.DWMovsReference
				.GetAdvancedMovementsFor(Player.Profession);
			MovmentsForAdvancedSelector.Clear();
			foreach (DWMovementIDs id in movements)
			{
				MovmentsForAdvancedSelector.Add(
					DWMovementsService.DWMovsReference.GetMovement(id)
				);
			}

			CurrentState = States.MovementSelector;
		}

		/// <summary>
		/// The list comes from DWPlayer for the player's profession, and the overlay opens on the
		/// next render.
		/// </summary>
		void ChooseBackground()
		{
			BackgroundsForBackgroundSelector = DWPlayer
				.ProvideAvailableBackgrounds(Player.Profession);
			CurrentState = States.BackgroundSelector;
		}

		/// <summary>
		/// Fills the string selector with motivations for the profession and opens it.
		/// </summary>
		void ChooseMotivation()
		{
			StringsForStringSelector = DWPlayer.ProvideAvailableMotivations(
				Player.Profession
			);
			CurrentState = States.StringSelector;
		}

		/// <summary>
		/// Whatever string is picked is written to Motivation and stored, whichever method filled
		/// the selector. It then closes the overlay.
		/// </summary>
		private async Task StringSelected(string s)
		{
			Player.Motivation = s;
			await UpdateMotivation();

			CurrentState = States.Character;
			StateHasChanged();
		}

		/// <summary>
		/// Sets the background, stores the sheet with the background's title, then closes the
		/// overlay and re-renders.
		/// </summary>
		async Task BackgroundSelected(ObmeRa.Shared.DW.Background b)
		{
			Player.Background = b;

			await Game.StoreChangesOn(
				Player,
				"Cambió su trasfondo a " + b.Title
			);
			CurrentState = States.Character;
			StateHasChanged();
		}

		/// <summary>
		/// Adds the move's ID if it is absent and removes it if present, storing either way. For
		/// example, picking a move twice leaves the list as it started, with two stored entries.
		/// </summary>
		async Task ToggleMovment(DWMovement mov)
		{
			if (!(Player.ClassAdvancedMovments.Contains(mov.ID)))
			{
				Player.ClassAdvancedMovments.Add(mov.ID);
				await Game.StoreChangesOn(
					Player,
					"añadió " + mov.Tittle
				);
			}
			else
			{
				Player.ClassAdvancedMovments.Remove(mov.ID);
				await Game.StoreChangesOn(
					Player,
					"quitó " + mov.Tittle
				);
			}

			// The displayed list is rebuilt from the IDs after every toggle, so it follows their
			// order.
			AvancedClassMovements.Clear();
			foreach (DWMovementIDs id in Player.ClassAdvancedMovments)
			{
				AvancedClassMovements.Add(DWMovementsService.DWMovsReference.GetMovement(id));
			}

			StateHasChanged();
		}

		/// <summary>
		/// Needs a background: with Player.Background null, reading InitialQuestions throws
		/// NullReferenceException.
		/// </summary>
		void ShowInitialQuestions()
		{
			StringsForStringSelector = Player.Background.InitialQuestions;
			CurrentState = States.StringSelector;
		}

		/// <summary>
		/// Closes the overlay without changing the player.
		/// </summary>
		void CloseSelection()
		{
			CurrentState = States.Character;
		}

		/// <summary>
		/// Unsubscribes the same delegate that was added, so the Game service no longer calls into
		/// this page after disposal.
		/// </summary>
		public async ValueTask DisposeAsync()
		{
			Game.ShowRol -= RollToast;
			messages.Clean_Disconnect();
		}

		/// <summary>
		/// Sends a roll request to Game with a single die, the player's damage die.
		/// </summary>
		async Task RequestRollDamage()
		{
			await Game.RequestRawRol(
				Player, new List<DiceTypes>() { Player.Damage }
			);
		}
		/// <summary>
		/// Description for the pending name edit. EditName sets it and FinishAllEdits stores it.
		/// </summary>
		string EditDetails = "";

		AvailableGames GameName = AvailableGames.DW;
	}
}
