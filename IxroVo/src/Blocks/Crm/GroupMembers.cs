using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

using Microsoft.Maui.Controls;

using Rock.Common.Mobile.Blocks.Crm.GroupMembers;
using IxroVo.RestServices;
using IxroVo.UI;
using IxroVo.Utilities;
using IxroVo.ViewModels;

namespace IxroVo.Blocks.Crm
{
    /// <summary>
    /// Group Members
    /// </summary>
    [BlockTypeGuid( "1F1E7598-8D51-4750-8D61-E5791A226FDB" )]
    public class GroupMembers : BlockBase<Configuration, GroupMembersViewModel>
    {
        #region Fields

        private string _membersTemplate;

        #endregion

        #region Methods

        /// <inheritdoc/>
        protected override async Task OnLoadAsync()
        {
            await GetMembersData();
            ConfigureContent();
        }

        /// <summary>
        /// Perform the first block action to the server to get the current members data.
        /// </summary>
        private async Task GetMembersData()
        {
            var data = new Dictionary<string, object> { };

            var response = await this.InvokeBlockActionAsync<ResponseBag>( "GetMembersData", data );
            // A failure shows a toast and leaves _membersTemplate null, so ConfigureContent then
            // adds nothing.
            if ( !response.IsSuccess || response.Data == null )
            {
                await ToastHelper.ShowToastAsync( "There was an error getting the members data." );
                return;
            }

            _membersTemplate = response.Data.MembersTemplate;
        }

        /// <summary>
        /// Configure the content based on values from block action requests.
        /// </summary>
        private void ConfigureContent()
        {
            if ( _membersTemplate.IsNullOrWhiteSpace() )
            {
                return;
            }

            // Only set when a template arrived; with no template the block keeps its existing
            // content.
            Content = WrapAndLoadFromXaml( _membersTemplate );
        }

        /// <summary>
        /// Wraps the supplied xaml string in a <see cref="ContentView"/>
        /// and sets its BindingContext to this block's BindingContext.
        /// </summary>
        /// <param name="xaml">The XAML content to be loaded.</param>
        private ContentView WrapAndLoadFromXaml( string xaml )
        {
            var contentView = new ContentView();
            // The BindingContext is set before loading so bindings in the template resolve against
            // this block's data from the start.
            contentView.BindingContext = BindingContext;

            return contentView.WrapAndLoadFromXaml( xaml );
        }

        #endregion
    }
}
