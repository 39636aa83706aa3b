/*
 * Builds the search result templates into this resource dictionary. InitializeComponent makes one
 * NameScope and, for each template, a loader that holds that scope, the dictionary and parent
 * values. The loader's LoadDataTemplate becomes the factory of a ControlTemplate or DataTemplate
 * stored under a key, and each loader calls a build method of SearchTemplates. parentValues is set
 * only after the template exists, because the array holds the template itself.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Internals;
using IxroVo.Utilities;

namespace IxroVo;

public partial class SearchTemplates : ResourceDictionary
{
    /// <summary>
    /// Registers templates before the selectors, which look them up by key.
    /// </summary>
    private void InitializeComponent()
    {
        var nameScope = new NameScope();

        var personHeaderLoader = new PersonSearchResultItemTemplateHeaderLoader
        {
            _scope0 = nameScope, _scope1 = nameScope, _scope2 = nameScope, _scope3 = nameScope, _scope4 = nameScope,
            _scope5 = nameScope, _scope6 = nameScope, _scope7 = nameScope, _scope8 = nameScope, _scope9 = nameScope,
            _scope10 = nameScope, _scope11 = nameScope, _scope12 = nameScope, _scope13 = nameScope, _scope14 = nameScope,
            _scope15 = nameScope, _scope16 = nameScope, _scope17 = nameScope, _scope18 = nameScope, _scope19 = nameScope,
            _scope20 = nameScope, _scope21 = nameScope, _scope22 = nameScope, _scope23 = nameScope, _scope24 = nameScope,
            _scope25 = nameScope, _scope26 = nameScope, _scope27 = nameScope, _scope28 = nameScope, _scope29 = nameScope,
            _scope30 = nameScope, _scope31 = nameScope, _scope32 = nameScope, _scope33 = nameScope, _scope34 = nameScope,
            root = this
        };
        var personHeaderTemplate = new ControlTemplate(personHeaderLoader.LoadDataTemplate);
        personHeaderLoader.parentValues = new object[] { personHeaderTemplate, this };
        Add("PersonSearchResultItemTemplateHeader", personHeaderTemplate);

        var personDetailLoader = new PersonSearchResultItemTemplateDetailLoader
        {
            _scope0 = nameScope, _scope1 = nameScope, _scope2 = nameScope, _scope3 = nameScope, _scope4 = nameScope,
            _scope5 = nameScope, _scope6 = nameScope, _scope7 = nameScope, _scope8 = nameScope, _scope9 = nameScope,
            _scope10 = nameScope, _scope11 = nameScope, _scope12 = nameScope, _scope13 = nameScope, _scope14 = nameScope,
            _scope15 = nameScope, _scope16 = nameScope, _scope17 = nameScope, _scope18 = nameScope, _scope19 = nameScope,
            _scope20 = nameScope, _scope21 = nameScope, _scope22 = nameScope, _scope23 = nameScope, _scope24 = nameScope,
            _scope25 = nameScope, _scope26 = nameScope, _scope27 = nameScope, _scope28 = nameScope, _scope29 = nameScope,
            _scope30 = nameScope, _scope31 = nameScope, _scope32 = nameScope, _scope33 = nameScope, _scope34 = nameScope,
            root = this
        };
        var personDetailTemplate = new ControlTemplate(personDetailLoader.LoadDataTemplate);
        personDetailLoader.parentValues = new object[] { personDetailTemplate, this };
        Add("PersonSearchResultItemTemplateDetail", personDetailTemplate);

        var personNoDividerLoader = new PersonSearchResultItemNoDividerLoader
        {
            _scope0 = nameScope, _scope1 = nameScope, _scope2 = nameScope, _scope3 = nameScope, _scope4 = nameScope,
            _scope5 = nameScope, _scope6 = nameScope, _scope7 = nameScope, _scope8 = nameScope, _scope9 = nameScope,
            _scope10 = nameScope, _scope11 = nameScope, _scope12 = nameScope, _scope13 = nameScope, _scope14 = nameScope,
            _scope15 = nameScope, _scope16 = nameScope, _scope17 = nameScope, _scope18 = nameScope, _scope19 = nameScope,
            _scope20 = nameScope, _scope21 = nameScope, _scope22 = nameScope, _scope23 = nameScope, _scope24 = nameScope,
            _scope25 = nameScope, _scope26 = nameScope, _scope27 = nameScope, _scope28 = nameScope, _scope29 = nameScope,
            _scope30 = nameScope, _scope31 = nameScope, _scope32 = nameScope, _scope33 = nameScope, _scope34 = nameScope,
            root = this
        };
        var personNoDividerTemplate = new DataTemplate(personNoDividerLoader.LoadDataTemplate);
        personNoDividerLoader.parentValues = new object[] { personNoDividerTemplate, this };
        Add("PersonSearchResultItemNoDivider", personNoDividerTemplate);

        var personWithDividerLoader = new PersonSearchResultItemWithDividerLoader
        {
            _scope0 = nameScope, _scope1 = nameScope, _scope2 = nameScope, _scope3 = nameScope, _scope4 = nameScope,
            _scope5 = nameScope, _scope6 = nameScope, _scope7 = nameScope, _scope8 = nameScope, _scope9 = nameScope,
            _scope10 = nameScope, _scope11 = nameScope, _scope12 = nameScope, _scope13 = nameScope, _scope14 = nameScope,
            _scope15 = nameScope, _scope16 = nameScope, _scope17 = nameScope, _scope18 = nameScope, _scope19 = nameScope,
            _scope20 = nameScope, _scope21 = nameScope, _scope22 = nameScope, _scope23 = nameScope, _scope24 = nameScope,
            _scope25 = nameScope, _scope26 = nameScope, _scope27 = nameScope, _scope28 = nameScope, _scope29 = nameScope,
            _scope30 = nameScope, _scope31 = nameScope, _scope32 = nameScope, _scope33 = nameScope, _scope34 = nameScope,
            root = this
        };
        var personWithDividerTemplate = new DataTemplate(personWithDividerLoader.LoadDataTemplate);
        personWithDividerLoader.parentValues = new object[] { personWithDividerTemplate, this };
        Add("PersonSearchResultItemWithDivider", personWithDividerTemplate);

        var personSearchResultItem = new IndexTemplateSelector
        {
            SingleItemTemplate = (DataTemplate)this["PersonSearchResultItemNoDivider"],
            ItemTemplate = (DataTemplate)this["PersonSearchResultItemWithDivider"],
            LastItemTemplate = (DataTemplate)this["PersonSearchResultItemNoDivider"],
            FirstItemTemplate = (DataTemplate)this["PersonSearchResultItemWithDivider"]
        };
        Add("PersonSearchResultItem", personSearchResultItem);

        var groupTemplateLoader = new GroupSearchResultItemTemplateLoader
        {
            _scope0 = nameScope, _scope1 = nameScope, _scope2 = nameScope, _scope3 = nameScope, _scope4 = nameScope,
            _scope5 = nameScope, _scope6 = nameScope, _scope7 = nameScope, _scope8 = nameScope, _scope9 = nameScope,
            _scope10 = nameScope, _scope11 = nameScope, _scope12 = nameScope, _scope13 = nameScope, _scope14 = nameScope,
            _scope15 = nameScope, _scope16 = nameScope, _scope17 = nameScope, _scope18 = nameScope, _scope19 = nameScope,
            _scope20 = nameScope, _scope21 = nameScope, _scope22 = nameScope, _scope23 = nameScope, _scope24 = nameScope,
            _scope25 = nameScope, _scope26 = nameScope, _scope27 = nameScope, _scope28 = nameScope, _scope29 = nameScope,
            _scope30 = nameScope, _scope31 = nameScope, _scope32 = nameScope, _scope33 = nameScope, _scope34 = nameScope,
            root = this
        };
        var groupTemplate = new ControlTemplate(groupTemplateLoader.LoadDataTemplate);
        groupTemplateLoader.parentValues = new object[] { groupTemplate, this };
        Add("GroupSearchResultItemTemplate", groupTemplate);

        var groupNoDividerLoader = new GroupSearchResultItemNoDividerLoader
        {
            _scope0 = nameScope, _scope1 = nameScope, _scope2 = nameScope, _scope3 = nameScope, _scope4 = nameScope,
            _scope5 = nameScope, _scope6 = nameScope, _scope7 = nameScope, _scope8 = nameScope, _scope9 = nameScope,
            _scope10 = nameScope, _scope11 = nameScope, _scope12 = nameScope, _scope13 = nameScope, _scope14 = nameScope,
            _scope15 = nameScope, _scope16 = nameScope, _scope17 = nameScope, _scope18 = nameScope, _scope19 = nameScope,
            _scope20 = nameScope, _scope21 = nameScope, _scope22 = nameScope, _scope23 = nameScope, _scope24 = nameScope,
            _scope25 = nameScope, _scope26 = nameScope, _scope27 = nameScope, _scope28 = nameScope, _scope29 = nameScope,
            _scope30 = nameScope, _scope31 = nameScope, _scope32 = nameScope, _scope33 = nameScope, _scope34 = nameScope,
            root = this
        };
        var groupNoDividerTemplate = new DataTemplate(groupNoDividerLoader.LoadDataTemplate);
        groupNoDividerLoader.parentValues = new object[] { groupNoDividerTemplate, this };
        Add("GroupSearchResultItemNoDivider", groupNoDividerTemplate);

        var groupWithDividerLoader = new GroupSearchResultItemWithDividerLoader
        {
            _scope0 = nameScope, _scope1 = nameScope, _scope2 = nameScope, _scope3 = nameScope, _scope4 = nameScope,
            _scope5 = nameScope, _scope6 = nameScope, _scope7 = nameScope, _scope8 = nameScope, _scope9 = nameScope,
            _scope10 = nameScope, _scope11 = nameScope, _scope12 = nameScope, _scope13 = nameScope, _scope14 = nameScope,
            _scope15 = nameScope, _scope16 = nameScope, _scope17 = nameScope, _scope18 = nameScope, _scope19 = nameScope,
            _scope20 = nameScope, _scope21 = nameScope, _scope22 = nameScope, _scope23 = nameScope, _scope24 = nameScope,
            _scope25 = nameScope, _scope26 = nameScope, _scope27 = nameScope, _scope28 = nameScope, _scope29 = nameScope,
            _scope30 = nameScope, _scope31 = nameScope, _scope32 = nameScope, _scope33 = nameScope, _scope34 = nameScope,
            root = this
        };
        var groupWithDividerTemplate = new DataTemplate(groupWithDividerLoader.LoadDataTemplate);
        groupWithDividerLoader.parentValues = new object[] { groupWithDividerTemplate, this };
        Add("GroupSearchResultItemWithDivider", groupWithDividerTemplate);

        var groupSearchResultItem = new IndexTemplateSelector
        {
            SingleItemTemplate = (DataTemplate)this["GroupSearchResultItemNoDivider"],
            ItemTemplate = (DataTemplate)this["GroupSearchResultItemWithDivider"],
            LastItemTemplate = (DataTemplate)this["GroupSearchResultItemNoDivider"],
            FirstItemTemplate = (DataTemplate)this["GroupSearchResultItemWithDivider"]
        };
        Add("GroupSearchResultItem", groupSearchResultItem);
    }

    /// <summary>
    /// What InitializeComponent hands each loader: the name scopes, this dictionary and the
    /// template's parents. Each loader builds its template with the SearchTemplates method that holds it.
    /// </summary>
    private class TemplateLoader
    {
        /// <summary>
        /// InitializeComponent assigns the same NameScope to every one of these fields.
        /// </summary>
        internal NameScope _scope0, _scope1, _scope2, _scope3, _scope4, _scope5, _scope6, _scope7, _scope8, _scope9, _scope10, _scope11,
            _scope12, _scope13, _scope14, _scope15, _scope16, _scope17, _scope18, _scope19, _scope20, _scope21, _scope22, _scope23,
            _scope24, _scope25, _scope26, _scope27, _scope28, _scope29, _scope30, _scope31, _scope32, _scope33, _scope34;
        internal SearchTemplates root;
        /// <summary>
        /// Holds the template this loader builds for, followed by the dictionary.
        /// </summary>
        internal object[] parentValues;
    }

    /// <summary>
    /// Calls the static LoadPersonResultTemplate, so this loader does not use root.
    /// </summary>
    private sealed class PersonSearchResultItemTemplateHeaderLoader : TemplateLoader
    {
        internal object LoadDataTemplate() => LoadPersonResultTemplate();
    }

    private sealed class PersonSearchResultItemTemplateDetailLoader : TemplateLoader
    {
        internal object LoadDataTemplate() => root.LoadPersonDetailsTemplate();
    }

    /// <summary>
    /// Its template is both the single-item and the last-item template of the person selector.
    /// </summary>
    private sealed class PersonSearchResultItemNoDividerLoader : TemplateLoader
    {
        internal object LoadDataTemplate() => root.LoadPersonSearchResultItem();
    }

    private sealed class PersonSearchResultItemWithDividerLoader : TemplateLoader
    {
        internal object LoadDataTemplate() => root.LoadPersonSearchResultItemWithDivider();
    }

    private sealed class GroupSearchResultItemTemplateLoader : TemplateLoader
    {
        internal object LoadDataTemplate() => root.LoadGroupResultTemplate();
    }

    private sealed class GroupSearchResultItemNoDividerLoader : TemplateLoader
    {
        internal object LoadDataTemplate() => root.CreateGroupSearchResultCell();
    }

    private sealed class GroupSearchResultItemWithDividerLoader : TemplateLoader
    {
        /// <summary>
        /// Each call builds a new GroupResultCellWithDivider that copies only _scope0, _scope23 and
        /// parentValues, so its root and other scopes stay null.
        /// </summary>
        internal object LoadDataTemplate() => new GroupResultCellWithDivider { _scope0 = _scope0, _scope23 = _scope23, parentValues = parentValues }.LoadDataTemplate();
    }

    private sealed partial class GroupResultCellWithDivider : TemplateLoader
    {
    }

    /// <summary>
    /// The icons of a result row are the highlight icon of <see cref="LoadHighlightIconTemplate"/>.
    /// </summary>
    private static object LoadDataViewIconTemplate() => LoadHighlightIconTemplate();
}
