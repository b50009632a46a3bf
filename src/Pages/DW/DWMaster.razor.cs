/*
 * Serves as the game master's page at the site root. It hand-builds its render tree and uses
 * CurrentMode to pick one of four panels: sheet management, running game, NPCs or a character
 * sheet. Sheet management creates sheets per class for the owner typed in, lists Game.Players with
 * delete, download and view buttons, and shows the JSON built by Game. On the character sheet
 * every edit changes the injected Player and then calls Game.StoreChangesOn with a short
 * description of the change; CurrentState opens an overlay selector for motivations, backgrounds
 * or advanced moves. OnInitializedAsync connects the message client and turns incoming roll
 * messages into toasts, and DisposeAsync removes that handler again.
 */
using DungeonWorld.Controls.DW;
using DungeonWorld.Controls.UrbanShadows;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using ObmeRa.Shared;
using ObmeRa.Shared.DW;
using ObmeRa.Shared.Enums;
using ObmeRa.Shared.PbtA;
using ObmeRa.Shared.UrbanShadows;
using VikingShared.DW;
using VikingShared.mqtt;

namespace DungeonWorld.Pages.DW
{
    [Route("/")]
    public class DWMaster : ComponentBase, IAsyncDisposable
    {
        /// <summary>
        /// Chooses which panel BuildRenderTree draws; SetPlayerManagement, SetRunningGame and
        /// SetNPCs change it through MasterButtons. A value matching none of the four branches
        /// leaves only the two empty outer divs.
        /// </summary>
        MainPageModes CurrentMode;

        /// <summary>
        /// Set up under the name "Master" in OnInitializedAsync; DisposeAsync unsubscribes
        /// RollToast from it and disconnects it.
        /// </summary>
        [Inject] MQTTClient messages { get; set; }
        /// <summary>
        /// Holds the player list, the full JSON text and the store call that every sheet edit ends
        /// with, passing the player and a description of the change.
        /// </summary>
        [Inject] DWMainController Game { get; set; }
        /// <summary>
        /// The sheet that the character sheet view reads and edits in place; handlers change its
        /// fields first and then persist them through Game.
        /// </summary>
        [Inject] DWPlayer Player { get; set; }
        [Inject] Oracle Oracle { get; set; }
        /// <summary>
        /// Only MovementRequestedByPlayer uses this instance; every other movement lookup goes
        /// through the static DWMovementsService.DWMovsReference.
        /// </summary>
        [Inject] DWMovementsService Movements { get; set; }
        [Inject] Blazored.Toast.Services.IToastService toastService { get; set; }

        [Inject]
        IJSRuntime JSRuntime { get; set; }
        /// <summary>
        /// Used for full page loads to the sheet route and the download route.
        /// </summary>
        [Inject] NavigationManager NavigationManager { get; set; }

        [Parameter]
        public string RequestedPlayerName { get; set; }

        bool IsPlayerSelected = false;
        int RollResult = -1;
        string userName = "Default";
        AvailableGames GameName = AvailableGames.Undefined;
        /// <summary>
        /// Set by MovementRequestedByPlayer to the last movement that was found for a player
        /// request.
        /// </summary>
        DWMovement PlayerMovement= null;

        string PlayersJson = "";
        /// <summary>
        /// Bound to the "Propietario" input and passed to CreateASheetFor_as_ when a class button
        /// is clicked.
        /// </summary>
        string Owner = "";

        /// <summary>
        /// Character means no overlay; any other value makes RenderCharacterSheet draw
        /// RenderSelector, whose branch chooses the list shown. StringEditing matches no branch
        /// there, so only the backdrop is drawn.
        /// </summary>
        States CurrentState = States.Character;

        /// <summary>
        /// Filled by ChooseMotivation or ShowInitialQuestions just before the overlay opens, and
        /// null until one of them runs; StringSelected writes any entry picked from it into
        /// Player.Motivation.
        /// </summary>
        List<string> StringsForStringSelector;
        /// <summary>
        /// Filled by ChooseBackground for the player's profession; each entry is drawn as a
        /// clickable BackgroundViewer.
        /// </summary>
        List<Background> BackgroundsForBackgroundSelector;
        /// <summary>
        /// Rebuilt by AdvancedMovementsSelector with every advanced move the player's profession
        /// can take, whether or not it has already been chosen.
        /// </summary>
        List<DWMovement> MovmentsForAdvancedSelector = new();

        enum EditableBits { Name, Background1, Background2, Background3x }
        string EditableString;
        /// <summary>
        /// Used as the change description by ExternalStringEditFinished.
        /// </summary>
        string EditableStringTopic;


        /// <summary>
        /// These four lists feed RenderMovementsArea. InitCharacterSheet fills all of them, and
        /// ToggleMovment also rebuilds AvancedClassMovements.
        /// </summary>
        List<IMovement> BasicMovements = new();
        List<IMovement> AdvancedMovements = new();
        List<IMovement> ClassMovements = new();
        List<IMovement> AvancedClassMovements = new();
        /// <summary>
        /// Keeps the anonymous handler so that DisposeAsync can remove the same delegate instance;
        /// an inline lambda could not be unsubscribed later.
        /// </summary>
        EventHandler<RollMessage> RollToast;

        enum States { Character, StringSelector, MovementSelector, BackgroundSelector, StringEditing }

        /// <summary>
        /// Two empty flex columns placed after the first column in the running-game and NPC panels
        /// to fill the rest of the row.
        /// </summary>
        const string EmptyColumnsMarkup =
            "<div class=\"d-flex flex-column flex-grow-1 \"></div>" +
            "<div class=\"d-flex flex-column flex-grow-2 \"></div>";

        /// <summary>
        /// Swaps the header from the name text to the name input through the Hidden class, and sets
        /// the description FinishAllEdits logs when it commits the edit.
        /// </summary>
        void EditName()
        {
            IsEditingName = true;
            EditDetails = "Modificó su nombre";
        }

        /// <summary>
        /// Decides which of the header name div and name input carries the Hidden class;
        /// FinishAllEdits clears it.
        /// </summary>
        bool IsEditingName = false;
        string EditDetails;

        /// <summary>
        /// Removes the track and stores the change with the track's title. The red "x" button calls
        /// this and then stores once more with a generic text, so one removal causes two
        /// StoreChangesOn calls.
        /// </summary>
        async Task RemoveTrack(Points track)
        {
            Player.Tracks.Remove(track);
            await Game.StoreChangesOn(Player, $"Eliminó {track.Tittle}");
            StateHasChanged();
        }

        /// <summary>
        /// Bound to clicks anywhere on the sheet container, so clicking outside the name ends a
        /// name edit. The name div and input stop their own clicks from reaching here. The flag is
        /// cleared before the await, so a second click during the store does not log again.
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
        /// Resolves movement IDs into movement objects for the four lists. Each list is cleared
        /// first, so repeated calls rebuild the lists instead of appending duplicates.
        /// </summary>
        void InitCharacterSheet()
        {
            ClassMovements.Clear();

            // Class moves come from the player's own ID list; only this loop drops IDs for which
            // GetMovement returns null.
            foreach (var id in Player.ClassMovments)
            {
                var movement = DWMovementsService.DWMovsReference.GetMovement(id);
                if (movement != null)
                    ClassMovements.Add(movement);
            }

            // The three loops below add each GetMovement result as it is returned, without a null
            // check.
            AvancedClassMovements.Clear();
            foreach (var id in Player.ClassAdvancedMovments)
            {
                AvancedClassMovements.Add(DWMovementsService.DWMovsReference.GetMovement(id));
            }

            // Basic and general advanced moves come from the service's shared ID lists, not from
            // the player.
            BasicMovements.Clear();
            foreach (var id in DWMovementsService.DWMovsReference.BasicMovements)
            {
                BasicMovements.Add(DWMovementsService.DWMovsReference.GetMovement(id));
            }

            AdvancedMovements.Clear();
            foreach (var id in DWMovementsService.DWMovsReference.AdvancedMovements)
            {
                AdvancedMovements.Add(DWMovementsService.DWMovsReference.GetMovement(id));
            }
        }

        /// <summary>
        /// Connects the message client under the "Master" name before subscribing. Each incoming
        /// roll message becomes an info toast that starts with the player's name.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            await messages.Init("Master");
            // The assignment stores the delegate in RollToast and subscribes it in a single
            // expression. A message with PlayerName "P1" and CustomMessage "9" shows the toast
            // "P1: 9".
            messages.NewMQTTMessage += RollToast = delegate (object? sender, RollMessage data)
            {
                toastService.ShowInfo($"{data.PlayerName}: {data.CustomMessage}");
            };
        }

        /// <summary>
        /// Shared store step for the armor, HP and condition inputs; the caller builds the
        /// description.
        /// </summary>
        async Task EditFinish(string details)
        {
            await Game.StoreChangesOn(Player, details);
        }

        /// <summary>
        /// Builds the description from the armor value at call time; an armor of 3 gives "Cambió su
        /// armadura a 3".
        /// </summary>
        async Task ArmorEditFinished()
        {
            await Game.StoreChangesOn(Player, $"Cambió su armadura a {Player.Armor}");
        }
        /// <summary>
        /// Bound to focusout on the header name input. The description uses CharacterName as it is
        /// when this runs, and the onchange binder writes the typed text into that field.
        /// </summary>
        async Task UpdatePlayerName()
        {
            await Game.StoreChangesOn(Player, $"Cambió su nombre a {Player.CharacterName}");
        }
        /// <summary>
        /// Called by StringSelected after Motivation has been assigned, so the logged text names
        /// the new motivation.
        /// </summary>
        async Task UpdateMotivation()
        {
            await Game.StoreChangesOn(Player, $"Cambió su motivación a {Player.Motivation}");
        }
        async Task ExternalStringEditFinished()
        {
            await Game.StoreChangesOn(Player, EditableStringTopic);
        }

        void StartStringEditing(ref string ToEdit, string why)
        {
        }

        /// <summary>
        /// Asks the service for the advanced move IDs of the player's profession, then resolves
        /// each one into MovmentsForAdvancedSelector after clearing it. It then opens the movement
        /// overlay, which marks moves already in ClassAdvancedMovments with a delete icon.
        /// </summary>
        void AdvancedMovementsSelector()
        {
            var types = DWMovementsService.DWMovsReference.GetAdvancedMovementsFor(Player.Profession);

            MovmentsForAdvancedSelector.Clear();
            foreach (var type in types)
            {
                MovmentsForAdvancedSelector.Add(DWMovementsService.DWMovsReference.GetMovement(type));
            }

            CurrentState = States.MovementSelector;
        }

        /// <summary>
        /// Reached from the "Elejir Trasfondo" button when there is no background and from the edit
        /// button of the background viewer when there is one.
        /// </summary>
        void ChooseBackground()
        {
            BackgroundsForBackgroundSelector = DWPlayer.ProvideAvailableBackgrounds(Player.Profession);
            CurrentState = States.BackgroundSelector;
        }

        /// <summary>
        /// Reached from the header button when Motivation is empty and from the motivation text
        /// otherwise, so the motivation can be picked again.
        /// </summary>
        void ChooseMotivation()
        {
            StringsForStringSelector = DWPlayer.ProvideAvailableMotivations(Player.Profession);
            CurrentState = States.StringSelector;
        }

        /// <summary>
        /// Picked from the string overlay: writes the motivation, stores it through
        /// UpdateMotivation and then closes the overlay. The order means the overlay stays open
        /// until the store finishes.
        /// </summary>
        async Task StringSelected(string s)
        {
            Player.Motivation = s;
            await UpdateMotivation();
            CurrentState = States.Character;
            StateHasChanged();
        }

        /// <summary>
        /// Replaces the whole background object and logs its Title, for example "Cambió su
        /// trasfondo a X" for a background titled X, then closes the overlay.
        /// </summary>
        async Task BackgroundSelected(Background b)
        {
            Player.Background = b;
            await Game.StoreChangesOn(Player, $"Cambió su trasfondo a {b.Title}");
            CurrentState = States.Character;
            StateHasChanged();
        }

        /// <summary>
        /// Membership in ClassAdvancedMovments decides the direction: a missing ID is added and
        /// logged as "añadió", and a present one is removed and logged as "quitó". Clicking the
        /// same move twice adds it and then removes it. The overlay stays open, so several moves
        /// can be toggled in one visit.
        /// </summary>
        async Task ToggleMovment(DWMovement mov)
        {
            if (!Player.ClassAdvancedMovments.Contains(mov.ID)) {
                Player.ClassAdvancedMovments.Add(mov.ID);
                await Game.StoreChangesOn(Player, $"añadió {mov.Tittle}");
            }
            else { 
                Player.ClassAdvancedMovments.Remove(mov.ID);
                await Game.StoreChangesOn(Player, $"quitó {mov.Tittle}");
            }

            // Rebuilt from the player's IDs after each toggle, so the advanced moves on the sheet
            // match the selector icons on the next render.
            AvancedClassMovements.Clear();
            foreach (var id in Player.ClassAdvancedMovments)
            {
                AvancedClassMovements.Add(DWMovementsService.DWMovsReference.GetMovement(id));
            }

            StateHasChanged();
        }

        void ShowInitialQuestions()
        {
            // Needs Player.Background to be set; the questions appear in the same string overlay
            // that ChooseMotivation uses, so a pick goes through StringSelected.
            StringsForStringSelector = Player.Background.InitialQuestions;
            CurrentState = States.StringSelector;
        }
        void CloseSelection()
        {
            // Bound to the overlay backdrop. The inner selector panels stop click propagation, so
            // only clicks outside a panel close it.
            CurrentState = States.Character;
        }

        /// <summary>
        /// Detaches the roll toast and disconnects the message client when the component is disposed.
        /// </summary>
        public async ValueTask DisposeAsync()
        {
            // Removes the stored handler before disconnecting, using the delegate instance that
            // was subscribed.
            messages.NewMQTTMessage -= RollToast;
            messages.Clean_Disconnect();
        }

        async Task RequestRollDamage()
        {
            // Sends a raw roll made of one die of the player's damage type through Game.
            await Game.RequestRawRol(Player, new List<DiceTypes>() { Player.Damage });
        }

        /// <summary>
        /// The three mode setters are passed as callbacks to MasterButtons; changing CurrentMode
        /// makes the next render draw a different panel.
        /// </summary>
        void SetPlayerManagement()
        {
            CurrentMode = MainPageModes.PlayersManagementMenu;
        }
        void SetRunningGame()
        {
            CurrentMode = MainPageModes.RunningGame;
        }
        void SetNPCs()
        {
            CurrentMode = MainPageModes.NPC;
        }    

        async Task MovementRequestedByPlayer(Tuple<DWPlayer, DWMovementIDs> data)
        {
            // Item1, the requesting player, is not read; only the movement ID in Item2 is looked
            // up.
            var mov = Movements.GetMovement(data.Item2);
            if (mov != null)
            {
                // A found movement becomes PlayerMovement and its usage counter rises by one; an
                // unknown ID changes nothing but still asks for a render.
                PlayerMovement = mov;
                mov.NumUsedTimes++;
            }

            StateHasChanged();
        }

        void DeletePlayer(DWPlayer player)
        {
            // The list row goes away on a later render because the management panel reads
            // Game.Players each time.
            Game.DeleteSheetOf(player);
        }

        /// <summary>
        /// Fills the movement lists first, then loads the sheet route for this player's name as a
        /// new page, so this page's client and handler end with it.
        /// </summary>
        void GoToPage(DWPlayer p)
        {
            InitCharacterSheet();
            // The route is built from PlayerName as is; a player named P1 leads to "DW/P1".
            NavigationManager.NavigateTo($"DW/{p.PlayerName}", forceLoad: true);
        }

        void DownloadPlayer(string name)
        {
            // Escapes the name for the URL, so a name "A B" becomes "download/A%20B". forceLoad
            // makes the browser request the URL from the server instead of routing inside the app.
            NavigationManager.NavigateTo($"download/{Uri.EscapeDataString(name)}", forceLoad: true);
        }



        async Task GeneratePlayersJson()
        {
            // Only asks Game to build the JSON; the management panel shows the result from
            // Game.FullJson in the JsonBox.
            await Game.RequestFullPlayersJson();
        }

        async Task AddNewPlayer(DWClasses arq)
        {
            // Creates a sheet of the clicked class for the owner typed into the "Propietario"
            // input.
            await Game.CreateASheetFor_as_(Owner, arq);
        }

        async void TestMqttMessage()
        {
            // Sends a fixed test text through the message client, with "Master" as the first
            // argument.
            await messages.SendMessage("Master", "message from master");
        }

        async Task Reload()
        {
            // Reloads the player list; the click's callback then re-renders, and the list draws
            // from Game.Players again.
            Game.LoadPlayers();
        }

        async Task LoadedFile(InputFileChangeEventArgs a)
        {
        }

        /// <summary>
        /// Each mode's content sits in its own region, so helper methods can number their frames
        /// from 0 without clashing with the sequence numbers used here. Both outer divs are closed
        /// after whichever branch runs.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "MainDWDiv");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "d-flex flex-row");

            if (CurrentMode == MainPageModes.PlayersManagementMenu)
            {
                builder.OpenRegion(4);
                RenderPlayersManagement(builder);
                builder.CloseRegion();
            }
            else if (CurrentMode == MainPageModes.RunningGame)
            {
                builder.OpenRegion(5);
                RenderRunningGame(builder);
                builder.CloseRegion();
            }
            else if (CurrentMode == MainPageModes.NPC)
            {
                builder.OpenRegion(6);
                RenderNPCs(builder);
                builder.CloseRegion();
            }
            else if (CurrentMode == MainPageModes.CharacterSheet)
            {
                builder.OpenRegion(7);
                RenderCharacterSheet(builder);
                builder.CloseRegion();
            }

            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Wrapped in a region at the caller's sequence number, so one helper can be called from
        /// three panels that each use different numbering.
        /// </summary>
        void RenderMasterButtons(RenderTreeBuilder builder, int sequence)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<MasterButtons>(0);
            builder.AddAttribute(1, "CurrentMode", CurrentMode);
            builder.AddAttribute(2, "SetNPCs", EventCallback.Factory.Create(this, SetNPCs));
            builder.AddAttribute(3, "SetPlayerManagement", EventCallback.Factory.Create(this, SetPlayerManagement));
            builder.AddAttribute(4, "SetRunningGame", EventCallback.Factory.Create(this, SetRunningGame));
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// Draws three siblings inside the row: the creation column, the column listing stored
        /// sheets with its action buttons, and the JsonBox.
        /// </summary>
        void RenderPlayersManagement(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "d-flex flex-column PMfirstColumn");
            RenderMasterButtons(builder, 2);
            builder.AddMarkupContent(3, "<h1>Crear ficha nueva</h1>");
            builder.OpenElement(4, "input");
            builder.AddAttribute(5, "class", "OwnerInput");
            builder.AddAttribute(6, "style", "border: 1px solid black");
            builder.AddAttribute(7, "placeholder", "Propietario");
            // Two-way binding done by hand: value shows Owner, the onchange binder writes Owner
            // back, and SetUpdatesAttributeName tells the renderer that this event updates the
            // value attribute.
            builder.AddAttribute(8, "value", BindConverter.FormatValue(Owner));
            builder.AddAttribute(9, "onchange", EventCallback.Factory.CreateBinder(this, (string value) => Owner = value, Owner));
            builder.SetUpdatesAttributeName("value");
            builder.CloseElement();
            RenderClassButton(builder, 10, DWClasses.Barbarian, "Bárbaro");
            RenderClassButton(builder, 11, DWClasses.Bard, "Bardo");
            RenderClassButton(builder, 12, DWClasses.Cleric, "Clérigo");
            RenderClassButton(builder, 13, DWClasses.Druid, "Druida");
            RenderClassButton(builder, 14, DWClasses.Ranger, "Explorador");
            RenderClassButton(builder, 15, DWClasses.Fighter, "Guerrero");
            RenderClassButton(builder, 16, DWClasses.Wizard, "Mago");
            RenderClassButton(builder, 17, DWClasses.Paladin, "Paladin");
            RenderClassButton(builder, 18, DWClasses.Thief, "Ladron");
            RenderClassButton(builder, 19, DWClasses.Bearer, "Portador");
            builder.CloseElement();

            builder.OpenElement(20, "div");
            builder.AddAttribute(21, "class", "d-flex flex-column flex-grow-1 gap-1 PMSecondColumn");
            builder.AddMarkupContent(22, "<h1>Fichas en la B.D.</h1>");
            // The same sequence numbers repeat on every pass of the loop, which is how the render
            // tree expects loop output to be numbered.
            foreach (var p in Game.Players)
            {
                builder.OpenElement(23, "div");
                builder.AddAttribute(24, "class", "d-flex gap-1 align-items-center");
                // Each lambda captures the loop variable p, which C# creates fresh on each foreach
                // pass, so every row's buttons act on their own player.
                RenderPlayerButton(builder, 25, "btn btn-danger", "Delete", () => DeletePlayer(p));
                RenderPlayerButton(builder, 26, "btn btn-info", "Download", () => DownloadPlayer(p.PlayerName));
                RenderPlayerButton(builder, 27, "btn btn-primary", "Ver", () => GoToPage(p));
                builder.OpenElement(28, "div");
                builder.AddContent(29, p.CharacterName);
                builder.AddContent(30, " - ");
                // A row reads as character name, class label and player name in brackets, for
                // example "X - Y [ Z ]".
                builder.AddContent(31, p.Profession.ToUI());
                builder.AddContent(32, " [ ");
                builder.AddContent(33, p.PlayerName);
                builder.AddContent(34, " ]");
                builder.CloseElement();
                builder.CloseElement();
            }

            builder.OpenElement(35, "button");
            builder.AddAttribute(36, "class", "btn btn-primary");
            builder.AddAttribute(37, "style", "width: 311px");
            builder.AddAttribute(38, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Reload));
            builder.AddContent(39, "Recargar");
            builder.CloseElement();

            builder.OpenElement(40, "button");
            builder.AddAttribute(41, "class", "btn btn-primary");
            builder.AddAttribute(42, "style", "width: 311px");
            builder.AddAttribute(43, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, GeneratePlayersJson));
            builder.AddContent(44, "Crear Json de todo");
            builder.CloseElement();

            builder.OpenElement(45, "button");
            builder.AddAttribute(46, "class", "btn btn-primary");
            builder.AddAttribute(47, "style", "width: 311px");
            builder.AddAttribute(48, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, TestMqttMessage));
            builder.AddContent(49, "Test message");
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(50, "div");
            builder.AddAttribute(51, "class", "JsonBox");
            // Added as text content, so the JSON is escaped and shown literally instead of being
            // read as markup.
            builder.AddContent(52, Game.FullJson);
            builder.CloseElement();
        }

        /// <summary>
        /// Each class button gets its own region so frames 0 to 3 can be reused; the lambda
        /// captures the profession for that button.
        /// </summary>
        void RenderClassButton(RenderTreeBuilder builder, int sequence, DWClasses profession, string label)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "button");
            builder.AddAttribute(1, "class", "btn btn-primary");
            builder.AddAttribute(2, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => AddNewPlayer(profession)));
            builder.AddContent(3, label);
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// The Action is wrapped in an EventCallback tied to this component, so the page re-renders
        /// after the handler runs.
        /// </summary>
        void RenderPlayerButton(RenderTreeBuilder builder, int sequence, string cssClass, string label, Action onClick)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "button");
            builder.AddAttribute(1, "class", cssClass);
            builder.AddAttribute(2, "style", "width:100px");
            builder.AddAttribute(3, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, onClick));
            builder.AddContent(4, label);
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// Shows the mode buttons and a link to the monsters page, followed by the empty filler
        /// columns.
        /// </summary>
        void RenderRunningGame(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "d-flex flex-column firstColumn");
            RenderMasterButtons(builder, 2);
            builder.AddMarkupContent(3, "<div><a href=\"DW/Monsters/\">Monstruos de las cavernas</a></div>");
            builder.CloseElement();
            builder.AddMarkupContent(4, EmptyColumnsMarkup);
        }

        /// <summary>
        /// Shows the mode buttons and fixed NPC text, followed by the empty filler columns.
        /// </summary>
        void RenderNPCs(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "d-flex flex-column firstColumn");
            RenderMasterButtons(builder, 2);
            builder.AddMarkupContent(3, "<div>This is a NPC test</div>");
            builder.CloseElement();
            builder.AddMarkupContent(4, EmptyColumnsMarkup);
        }

        /// <summary>
        /// The sheet container commits a pending name edit on any click that reaches it. Inside it
        /// are the header, a row with the first column and the equipment column, and the movements
        /// area. The overlay is drawn after the container as a sibling, and only when CurrentState
        /// is not Character.
        /// </summary>
        void RenderCharacterSheet(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "d-flex SheetContainer");
            builder.AddAttribute(2, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, FinishAllEdits));

            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "PaperSheet d-flex flex-column");
            builder.OpenRegion(5);
            RenderSheetHeader(builder);
            builder.CloseRegion();

            builder.OpenElement(6, "div");
            builder.AddAttribute(7, "class", "d-flex");
            builder.OpenRegion(8);
            RenderFirstColumn(builder);
            builder.CloseRegion();
            builder.OpenRegion(9);
            RenderEquipmentColumn(builder);
            builder.CloseRegion();
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenRegion(10);
            RenderMovementsArea(builder);
            builder.CloseRegion();
            builder.CloseElement();

            if (CurrentState != States.Character)
            {
                builder.OpenRegion(11);
                RenderSelector(builder);
                builder.CloseRegion();
            }
        }

        /// <summary>
        /// The name div and the name input are both always rendered, and IsEditingName only swaps
        /// which one is hidden. Both stop click propagation so that starting or typing an edit does
        /// not reach FinishAllEdits.
        /// </summary>
        void RenderSheetHeader(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "w-100 m-2 d-flex align-items-center");

            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "HeaderName " + (IsEditingName ? "Hidden" : ""));
            builder.AddAttribute(4, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, EditName));
            builder.AddEventStopPropagationAttribute(5, "onclick", true);
            builder.AddContent(6, Player.CharacterName);
            builder.CloseElement();

            builder.OpenElement(7, "input");
            builder.AddAttribute(8, "class", "HeaderNameInput " + (!IsEditingName ? "Hidden" : ""));
            builder.AddEventStopPropagationAttribute(9, "onclick", true);
            // Leaving the input stores the name through UpdatePlayerName; a later click on the
            // sheet can store it again with the EditName description.
            builder.AddAttribute(10, "onfocusout", EventCallback.Factory.Create<FocusEventArgs>(this, UpdatePlayerName));
            builder.AddAttribute(11, "value", BindConverter.FormatValue(Player.CharacterName));
            builder.AddAttribute(12, "onchange", EventCallback.Factory.CreateBinder(this, (string value) => Player.CharacterName = value, Player.CharacterName));
            builder.SetUpdatesAttributeName("value");
            builder.CloseElement();

            builder.OpenElement(13, "div");
            builder.AddAttribute(14, "class", "HeaderProfession");
            builder.AddContent(15, " - ");
            builder.AddContent(16, Player.Profession.ToUI());
            builder.AddContent(17, " |");
            builder.CloseElement();

            // An empty motivation shows a button to pick one. Any other value, null included,
            // takes the else branch and shows the text, which also reopens the picker.
            if (Player.Motivation == "")
            {
                builder.OpenElement(18, "button");
                builder.AddAttribute(19, "class", "btn btn-primary");
                builder.AddAttribute(20, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ChooseMotivation));
                builder.AddContent(21, "Elejir motivación");
                builder.CloseElement();
            }
            else
            {
                builder.OpenElement(22, "div");
                builder.AddAttribute(23, "class", "HeaderMotivation");
                builder.AddAttribute(24, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ChooseMotivation));
                builder.AddContent(25, Player.Motivation);
                builder.CloseElement();
            }
            builder.CloseElement();
        }

        void RenderFirstColumn(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "PaperFirstColumn");

            // The hint to spread +2 +1 +1 0 0 -1 appears only while all six stats are zero, and it
            // goes away as soon as any stat is set.
            if (Player.STR == 0 && Player.DEX == 0 && Player.CON == 0 && Player.INT == 0 && Player.WIS == 0 && Player.CHA == 0)
                builder.AddMarkupContent(2, "<div>Reparte +2 +1 +1 0 0 -1</div>");

            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "d-flex flex-column");
            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "d-flex w-100 align-items-center");
            // Every stat gets the UpdateUI callback, so a change to any of them redraws this page.
            // The other stats go through RenderStat, which passes it too.
            builder.OpenComponent<StatViewer>(7);
            builder.AddAttribute(8, "Stat", DWStats.STR);
            builder.AddAttribute(9, "UpdateUI", EventCallback.Factory.Create(this, StateHasChanged));
            builder.CloseComponent();
            RenderStat(builder, 10, DWStats.DEX);
            RenderStat(builder, 11, DWStats.CON);
            builder.CloseElement();
            builder.OpenElement(12, "div");
            builder.AddAttribute(13, "class", "d-flex");
            RenderStat(builder, 14, DWStats.INT);
            RenderStat(builder, 15, DWStats.WIS);
            RenderStat(builder, 16, DWStats.CHA);
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(17, "div");
            builder.AddAttribute(18, "class", "d-flex w-100 justify-content-center");

            builder.OpenElement(19, "div");
            builder.AddAttribute(20, "class", "ArmorOuter");
            builder.AddMarkupContent(21, "<div class=\"ArmorTittle\">Armadura</div>");
            builder.OpenElement(22, "input");
            // The binder writes the parsed integer into Armor, and focusout stores it; an armor of
            // 2 is logged as "Armadura = 2".
            builder.AddAttribute(23, "onfocusout", EventCallback.Factory.Create<FocusEventArgs>(this, async () => await EditFinish("Armadura = " + Player.Armor.ToString())));
            builder.AddAttribute(24, "value", BindConverter.FormatValue(Player.Armor));
            builder.AddAttribute(25, "onchange", EventCallback.Factory.CreateBinder(this, (int value) => Player.Armor = value, Player.Armor));
            builder.SetUpdatesAttributeName("value");
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(26, "div");
            builder.AddAttribute(27, "class", "HealthOuter");
            builder.OpenElement(28, "div");
            builder.AddAttribute(29, "class", "d-flex");
            builder.OpenElement(30, "input");
            // Current HP is editable, while MaxHP after the slash is shown read-only; a value of 7
            // is logged as "Actualizó sus PG a 7".
            builder.AddAttribute(31, "onfocusout", EventCallback.Factory.Create<FocusEventArgs>(this, async () => await EditFinish($"Actualizó sus PG a {Player.CurrentHP}")));
            builder.AddAttribute(32, "value", BindConverter.FormatValue(Player.CurrentHP));
            builder.AddAttribute(33, "onchange", EventCallback.Factory.CreateBinder(this, (int value) => Player.CurrentHP = value, Player.CurrentHP));
            builder.SetUpdatesAttributeName("value");
            builder.CloseElement();
            builder.OpenElement(34, "div");
            builder.AddContent(35, "/");
            builder.AddContent(36, Player.MaxHP);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(37, "div");
            builder.AddAttribute(38, "class", "DamageOuter");
            // Clicking the damage block asks for a roll of the damage die, whose picture comes
            // from the image path for that die under imgs/DW/.
            builder.AddAttribute(39, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, RequestRollDamage));
            builder.AddMarkupContent(40, "<div>Daño</div>");
            builder.OpenElement(41, "img");
            builder.AddAttribute(42, "src", "imgs/DW/" + Player.Damage.ToImagePath());
            builder.AddAttribute(43, "width", "65");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(44, "div");
            builder.AddAttribute(45, "class", "d-flex flex-column w-100");
            // Each toggle flips its flag before storing, so the logged text holds the new value;
            // flipping IsWeak from false gives "Cambió débil True".
            RenderCondition(builder, 46, Player.IsWeak, async () =>
            {
                Player.IsWeak = !Player.IsWeak;
                await EditFinish($"Cambió débil {Player.IsWeak}");
            }, "Débil: desventaja en FUE y DES");
            RenderCondition(builder, 47, Player.IsStun, async () =>
            {
                Player.IsStun = !Player.IsStun;
                await EditFinish($"Cambió Aturdido {Player.IsStun}");
            }, "Aturdido: desventaja en INT y SAB");
            RenderCondition(builder, 48, Player.IsMiserable, async () =>
            {
                Player.IsMiserable = !Player.IsMiserable;
                await EditFinish($"Cambió miserable {Player.IsMiserable}");
            }, "Miserable: desventaja en CON y CAR");
            builder.AddMarkupContent(49, "<div class=\"Separator\"></div>");
            builder.CloseElement();

            builder.OpenElement(50, "div");
            builder.AddAttribute(51, "class", "d-flex flex-column align-items-center w-100");
            builder.OpenComponent<PointsViewer>(52);
            builder.AddAttribute(53, "NonFixedWidth", true);
            builder.AddAttribute(54, "points", Player.PX);
            builder.AddAttribute(55, "Player", Player);
            builder.CloseComponent();
            builder.AddMarkupContent(56, "<div class=\"comment\">Gasta 1PX para añadir +1 a una tirada después de tirar.</div>");
            builder.AddMarkupContent(57, "<div class=\"comment\">Gasta 5PX para elegir un avance</div><div class=\"Separator\"></div>");
            builder.CloseElement();

            builder.OpenElement(58, "div");
            builder.AddAttribute(59, "class", "d-flex flex-column align-items-center w-100");
            // The last track gets a green "+" that adds a new track, and every other track gets a
            // red "x" that removes it. With three tracks, indexes 0 and 1 show "x" and index 2
            // shows "+". With no tracks the loop never runs, so neither button appears.
            for (int i = 0; i < Player.Tracks.Count; i++)
            {
                // A local variable declared inside the loop body, so each remove lambda captures
                // its own track instead of the shared counter i.
                var track = Player.Tracks[i];
                builder.OpenElement(60, "div");
                builder.AddAttribute(61, "class", "d-flex align-items-center");
                builder.OpenComponent<PointsViewer>(62);
                builder.AddAttribute(63, "points", track);
                builder.AddAttribute(64, "Player", Player);
                builder.CloseComponent();

                if (i == Player.Tracks.Count - 1)
                {
                    builder.OpenElement(65, "div");
                    builder.AddAttribute(66, "class", "TrackButton");
                    builder.AddAttribute(67, "style", "background: green;");
                    // Both track buttons stop propagation so their clicks do not also reach the
                    // sheet container's FinishAllEdits.
                    builder.AddEventStopPropagationAttribute(68, "onclick", true);
                    builder.AddAttribute(69, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, async () =>
                    {
                        // The new track is added to the list before the store, so the stored sheet
                        // includes it.
                        Player.Tracks.Add(new Points() { Tittle = "Track" });
                        await Game.StoreChangesOn(Player, "añadió un track");
                    }));
                    builder.AddContent(70, "+");
                    builder.CloseElement();
                }
                else
                {
                    builder.OpenElement(71, "div");
                    builder.AddAttribute(72, "class", "TrackButton");
                    builder.AddAttribute(73, "style", " background: red;  ");
                    builder.AddEventStopPropagationAttribute(74, "onclick", true);
                    builder.AddAttribute(75, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, async () =>
                    {
                        await RemoveTrack(track);
                        await Game.StoreChangesOn(Player, "eliminó un track");
                    }));
                    builder.AddContent(76, "x");
                    builder.CloseElement();
                }
                builder.CloseElement();
            }
            builder.AddMarkupContent(77, "<div class=\"Separator\"></div>");
            builder.CloseElement();

            builder.OpenElement(78, "textarea");
            builder.AddAttribute(79, "class", "SmallThingsTextArea");
            builder.AddAttribute(80, "style", "border:none; height:100px;");
            // The description is bound like the other inputs and is stored with a fixed message
            // when the textarea loses focus.
            builder.AddAttribute(81, "onfocusout", EventCallback.Factory.Create<FocusEventArgs>(this, async () => await Game.StoreChangesOn(Player, "Modificó sus aspecto físico")));
            builder.AddAttribute(82, "value", BindConverter.FormatValue(Player.PhysicialDescription));
            builder.AddAttribute(83, "onchange", EventCallback.Factory.CreateBinder(this, (string value) => Player.PhysicialDescription = value, Player.PhysicialDescription));
            builder.SetUpdatesAttributeName("value");
            builder.CloseElement();

            builder.AddMarkupContent(84, "<div class=\"Separator\"></div>");
            builder.AddMarkupContent(85, "<div class=\"PaperSheetSubTittle w-100\">Agenda</div>");
            builder.AddMarkupContent(86,
                "<div class=\"d-flex flex-column w-100 ps-3\" style=\"font-family: 'Roboto'; font-size: 12px;\"><div>" +
                "Representar un personaje atractivo<br>" +
                "Interactuar con el mundo ficticio<br>" +
                "Jugar para descubrir qué sucede" +
                "</div></div>");
            builder.CloseElement();
        }

        /// <summary>
        /// The region lets each stat's component frames number from 0; UpdateUI re-renders this
        /// page after a stat changes.
        /// </summary>
        void RenderStat(RenderTreeBuilder builder, int sequence, DWStats stat)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<StatViewer>(0);
            builder.AddAttribute(1, "Stat", stat);
            builder.AddAttribute(2, "UpdateUI", EventCallback.Factory.Create(this, StateHasChanged));
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// value only sets the checkbox display; the toggle delegate flips the flag on Player and
        /// stores the change.
        /// </summary>
        void RenderCondition(RenderTreeBuilder builder, int sequence, bool value, Func<Task> toggle, string description)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "d-flex align-items-center gap-1");
            builder.OpenComponent<RedCheckBox>(2);
            builder.AddAttribute(3, "Style", RedCheckBox.Styles.Transparent);
            builder.AddAttribute(4, "Value", value);
            builder.AddAttribute(5, "Clicked", EventCallback.Factory.Create(this, toggle));
            builder.CloseComponent();
            builder.OpenElement(6, "div");
            builder.AddContent(7, description);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// Draws one load box for each point of MaxLoad, with the first Load boxes checked. With
        /// MaxLoad 9 and Load 4 there are nine diamond boxes and four are checked. With Load 10 all
        /// nine are checked and every box is red. A MaxLoad of zero or less draws no boxes.
        /// </summary>
        void RenderEquipmentColumn(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "flex-grow-1 h-100 px-3");
            builder.AddAttribute(2, "style", "max-width: 400px;");

            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "d-flex align-items-center justify-content-between");
            builder.AddMarkupContent(5, "<div class=\"PaperSheetTittle\">Equipo</div>");
            builder.OpenElement(6, "div");
            for (int i = 0; i < Player.MaxLoad; i++)
            {
                builder.OpenComponent<RedCheckBox>(7);
                builder.AddAttribute(8, "Style", Player.Load > Player.MaxLoad ? RedCheckBox.Styles.RED : RedCheckBox.Styles.Diamond);
                builder.AddAttribute(9, "Value", i < Player.Load);
                builder.CloseComponent();
            }
            builder.CloseElement();
            builder.CloseElement();

            // Each item group appears only when Equip and that list are both non-null and the list
            // has items; only the good weapons group gets a subtitle.
            if (Player.Equip != null && Player.Equip.GoodWeapons != null && Player.Equip.GoodWeapons.Count > 0)
            {
                builder.AddMarkupContent(10, "<div class=\"PaperSheetSubTittle\">Armas buenas (+1 daño)</div>");
                RenderItemPack(builder, 11, Player.Equip.GoodWeapons);
            }
            if (Player.Equip != null && Player.Equip.ArmorItems != null && Player.Equip.ArmorItems.Count > 0)
            {
                RenderItemPack(builder, 12, Player.Equip.ArmorItems);
            }
            if (Player.Equip != null && Player.Equip.OtherItems != null && Player.Equip.OtherItems.Count > 0)
            {
                RenderItemPack(builder, 13, Player.Equip.OtherItems);
            }
            if (Player.Equip != null && Player.Equip.Misc != null && Player.Equip.Misc.Count > 0)
            {
                RenderItemPack(builder, 14, Player.Equip.Misc);
            }
            // Things and MoreThings are single items shown side by side, and only when both are
            // non-null.
            if (Player.Equip != null && Player.Equip.Things != null && Player.Equip.MoreThings != null)
            {
                builder.OpenElement(15, "div");
                builder.AddAttribute(16, "class", "ItemPack flex-row justify-content-evenly");
                RenderItemViewer(builder, 17, Player.Equip.Things, false);
                RenderItemViewer(builder, 18, Player.Equip.MoreThings, false);
                builder.CloseElement();
            }
            // These items are passed as editable, so each viewer gets the Wide100 and IsEditable
            // parameters.
            if (Player.Equip != null && Player.Equip.EditableItems != null && Player.Equip.EditableItems.Count > 0)
            {
                builder.AddMarkupContent(19, "<div class=\"PaperSheetSubTittle\">Otros <span style=\"font-size:14px;\">(Cuerda, antorchas, palanca, cosas pequeñas)</span></div>");
                builder.OpenElement(20, "div");
                builder.AddAttribute(21, "class", "ItemPack");
                foreach (var item in Player.Equip.EditableItems)
                {
                    RenderItemViewer(builder, 22, item, true);
                }
                builder.CloseElement();
            }

            builder.OpenElement(23, "div");
            builder.AddAttribute(24, "class", "border-dark w-100");
            builder.AddMarkupContent(25, "<div class=\"PaperSheetSubTittle\">Cosas pequeñas</div>");
            // The subtitle always appears, but the textarea for small things is drawn only when
            // Equip exists, since its binding reads and writes Equip.SmallThings.
            if (Player.Equip != null)
            {
                builder.OpenElement(26, "textarea");
                builder.AddAttribute(27, "class", "SmallThingsTextArea");
                builder.AddAttribute(28, "onfocusout", EventCallback.Factory.Create<FocusEventArgs>(this, async () => await Game.StoreChangesOn(Player, "Modificó sus bolsillos")));
                builder.AddAttribute(29, "value", BindConverter.FormatValue(Player.Equip.SmallThings));
                builder.AddAttribute(30, "onchange", EventCallback.Factory.CreateBinder(this, (string value) => Player.Equip.SmallThings = value, Player.Equip.SmallThings));
                builder.SetUpdatesAttributeName("value");
                builder.CloseElement();
            }
            builder.CloseElement();

            builder.AddMarkupContent(31, "<div class=\"PaperSheetSubTittle w-100\">PRINCIPIOS</div>");
            builder.AddMarkupContent(32,
                "<div class=\"d-flex flex-column ps-2\" style=\"font-family: 'Roboto'; font-size: 12px;\"><div>" +
                "Comenzar y terminar en la ficción<br>" +
                "Mostrarnos lo que es importante para ti<br>" +
                "Establecer conexiones con otros personajes<br>" +
                "Ser audaz y tomar riesgos<br>" +
                "Aceptar la dificultad, el contratiempo y el fracaso<br>" +
                "Contribuir a su parte del mundo<br>" +
                "Construir sobre lo que otros han dicho<br>" +
                "Dar a otros la oportunidad de brillar<br>" +
                "Contribuir a la conversación: prestar atención, hacer preguntas y ofrecer sugerencias<br>" +
                "</div></div>");
            builder.CloseElement();
        }

        /// <summary>
        /// Wraps a list of items in one ItemPack div as read-only viewers; the region lets several
        /// packs share inner sequence numbers.
        /// </summary>
        void RenderItemPack(RenderTreeBuilder builder, int sequence, IEnumerable<EquipementItem> items)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "ItemPack");
            foreach (var item in items)
            {
                RenderItemViewer(builder, 2, item, false);
            }
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// The optional attributes are added only for editable items, so read-only viewers keep
        /// those parameters at their defaults. UpdateUI re-renders this page after the viewer
        /// changes an item.
        /// </summary>
        void RenderItemViewer(RenderTreeBuilder builder, int sequence, EquipementItem item, bool editable)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<ItemViewer>(0);
            if (editable)
                builder.AddAttribute(1, "Wide100", true);
            builder.AddAttribute(2, "Player", Player);
            builder.AddAttribute(3, "Item", item);
            if (editable)
                builder.AddAttribute(4, "IsEditable", true);
            builder.AddAttribute(5, "UpdateUI", EventCallback.Factory.Create(this, StateHasChanged));
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// The left column holds the background, or a button to choose one, followed by the
        /// profession's moves and its advanced moves; the advanced group's edit icon opens the
        /// movement selector. The right column shows the basic moves and then the general advanced
        /// moves, split by an untitled heading div.
        /// </summary>
        void RenderMovementsArea(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "MovementsArea flex-grow-1 d-flex");

            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "MovementsColum");
            if (Player.Background == null)
            {
                builder.OpenElement(4, "button");
                builder.AddAttribute(5, "class", "btn btn-primary");
                builder.AddAttribute(6, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ChooseBackground));
                builder.AddContent(7, "Elejir Trasfondo");
                builder.CloseElement();
            }
            else
            {
                builder.OpenElement(8, "div");
                builder.OpenComponent<BackgroundViewer>(9);
                builder.AddAttribute(10, "AllowEdit", true);
                builder.AddAttribute(11, "Background", Player.Background);
                builder.AddAttribute(12, "EditButtonClicked", EventCallback.Factory.Create(this, ChooseBackground));
                builder.AddAttribute(13, "ShowEditButton", true);
                builder.CloseComponent();
                builder.CloseElement();
            }

            builder.OpenElement(14, "div");
            builder.AddAttribute(15, "class", "MovementsGroup");
            builder.OpenElement(16, "div");
            builder.AddAttribute(17, "class", "MovementsGroupTittle");
            builder.AddContent(18, "Movimientos de ");
            builder.AddContent(19, Player.Profession.ToUI());
            builder.CloseElement();
            RenderMovementList(builder, 20, ClassMovements);
            builder.CloseElement();

            builder.OpenElement(21, "div");
            builder.AddAttribute(22, "class", "MovementsGroup");
            builder.OpenElement(23, "div");
            builder.AddAttribute(24, "class", "MovementsGroupTittle d-flex align-items-center");
            builder.AddContent(25, "Movimientos de ");
            builder.AddContent(26, Player.Profession.ToUI());
            builder.AddContent(27, " Avanzados");
            builder.OpenElement(28, "img");
            builder.AddAttribute(29, "src", "imgs/DW/editIcon.png");
            builder.AddAttribute(30, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, AdvancedMovementsSelector));
            builder.CloseElement();
            builder.CloseElement();
            RenderMovementList(builder, 31, AvancedClassMovements);
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(32, "div");
            builder.AddAttribute(33, "class", "MovementsColum");
            builder.OpenElement(34, "div");
            builder.AddAttribute(35, "class", "MovementsGroup");
            builder.AddMarkupContent(36, "<div class=\"MovementsGroupTittle\">Movimientos comunes</div>");
            RenderMovementList(builder, 37, BasicMovements);
            builder.AddMarkupContent(38, "<div class=\"MovementsGroupTittle\"></div>");
            RenderMovementList(builder, 39, AdvancedMovements);
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
        }

        /// <summary>
        /// The region gives each list its own numbering from 0; an empty list adds nothing.
        /// </summary>
        void RenderMovementList(RenderTreeBuilder builder, int sequence, List<IMovement> movements)
        {
            builder.OpenRegion(sequence);
            foreach (var movement in movements)
            {
                builder.OpenComponent<MovementViewer>(0);
                builder.AddAttribute(1, "Movement", movement);
                builder.CloseComponent();
            }
            builder.CloseRegion();
        }

        /// <summary>
        /// The backdrop closes the overlay when clicked. Each inner panel stops propagation, so
        /// picking an entry runs its own handler without closing the overlay first; string and
        /// background picks then close it themselves.
        /// </summary>
        void RenderSelector(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "SelectorOuter");
            builder.AddAttribute(2, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, CloseSelection));

            if (CurrentState == States.StringSelector)
            {
                builder.OpenElement(3, "div");
                builder.AddAttribute(4, "class", "Selector StringSelector");
                builder.AddEventStopPropagationAttribute(5, "onclick", true);
                foreach (var s in StringsForStringSelector)
                {
                    builder.OpenElement(6, "div");
                    builder.AddAttribute(7, "class", "StringSelectorItem");
                    // Each entry's lambda captures its own foreach variable, so the clicked text
                    // is the one passed to StringSelected.
                    builder.AddAttribute(8, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, async () => await StringSelected(s)));
                    builder.AddContent(9, s);
                    builder.CloseElement();
                }
                builder.CloseElement();
            }
            else if (CurrentState == States.BackgroundSelector)
            {
                builder.OpenElement(10, "div");
                builder.AddAttribute(11, "class", "Selector BackgroundSelector");
                builder.AddEventStopPropagationAttribute(12, "onclick", true);
                foreach (var b in BackgroundsForBackgroundSelector)
                {
                    builder.OpenElement(13, "div");
                    builder.AddAttribute(14, "class", "BackgroundSelectorItem");
                    builder.OpenComponent<BackgroundViewer>(15);
                    builder.AddAttribute(16, "Background", b);
                    builder.AddAttribute(17, "BackgroundClicked", EventCallback.Factory.Create(this, async () => await BackgroundSelected(b)));
                    builder.CloseComponent();
                    builder.CloseElement();
                }
                builder.CloseElement();
            }
            else if (CurrentState == States.MovementSelector)
            {
                builder.OpenElement(18, "div");
                // The movement selector reuses the BackgroundSelector panel style.
                builder.AddAttribute(19, "class", "Selector BackgroundSelector");
                builder.AddEventStopPropagationAttribute(20, "onclick", true);
                foreach (var m in MovmentsForAdvancedSelector)
                {
                    builder.OpenElement(21, "div");
                    builder.AddAttribute(22, "class", "MovementInSelectorItem  d-flex");
                    builder.OpenComponent<MovementViewer>(23);
                    builder.AddAttribute(24, "Movement", m);
                    builder.CloseComponent();

                    builder.OpenElement(25, "img");
                    // The icon shows delete for moves already in ClassAdvancedMovments and add for
                    // the others, and it changes on the render after ToggleMovment updates that
                    // list.
                    builder.AddAttribute(26, "src", Player.ClassAdvancedMovments.Contains(m.ID) ? "imgs/US/DeleteIcon.svg" : "imgs/US/Add.svg");
                    // Stopping propagation here keeps the icon's click from reaching the backdrop,
                    // which would close the selector.
                    builder.AddEventStopPropagationAttribute(27, "onclick", true);
                    builder.AddAttribute(28, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, async () => await ToggleMovment(m)));
                    builder.CloseElement();

                    builder.CloseElement();
                }
                builder.CloseElement();
            }

            builder.CloseElement();
        }
    }
}
