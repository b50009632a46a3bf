/*
 * Wraps every page in one layout that renders the toast container first and the page body after
 * it, using fixed sequence numbers 0 and 1.
 */
using Blazored.Toast;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace DungeonWorld.Shared.Layout
{
    /// <summary>
    /// Holds the toasts every page shows.
    /// </summary>
    public class MainLayout : LayoutComponentBase
    {
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<BlazoredToasts>(0);
            builder.CloseComponent();
            builder.AddContent(1, Body);
        }
    }
}
