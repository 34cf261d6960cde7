/*
 * Scans a Windows Forms control tree for components whose Tag holds one or more comma-separated
 * group names, and collects them into ComponentTag groups so whole groups can be shown or hidden
 * by name. Setting ParentControl, or calling Refresh, discards all groups and walks the tree
 * again. The walk covers every nested control, the items of any ToolStrip, and the drop-down items
 * under any menu item. A component listed in two groups is shown or hidden by whichever call
 * touches it last. Each group keeps its own Visible flag, which reflects only the last Show or
 * Hide made through that group.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;

namespace IxdaLix.Controls
{
    /// <summary>
    /// Groups together components with the same tag.
    /// Is used by the VisibilityController class.
    /// </summary>
public class ComponentTag : IEquatable<ComponentTag>
    {
        #region Constructors

        public ComponentTag(string tag)
        {
            this.tag = tag;
        }

        #endregion // Constructors

        #region IEquatable

        /// <summary>
        /// Groups are identified only by the tag string, and equality and hashing use Tag alone.
        /// Two instances with the same name are therefore interchangeable in the Contains and
        /// IndexOf lookups used while building groups.
        /// </summary>
        public bool Equals(ComponentTag other)
        {
            return other != null && other.Tag == Tag;
        }

        public override bool Equals(object obj)
        {
            return obj is ComponentTag && ((ComponentTag)obj).Tag == Tag;
        }

        public override int GetHashCode()
        {
            return Tag.GetHashCode();
        }

        #endregion // IEquatable

        #region Properties

        public string Tag { get { return tag; } }

        public IList<Component> Components { get { return components; } }

        public bool Visible { get { return visible; } }

        #endregion // Properties

        #region Methods

        /// <summary>
        /// Controls are shown through Show and tool-strip items through Visible. Any other
        /// component type in the list is skipped, but the group is still marked visible.
        /// </summary>
        public void Show()
        {
            foreach (Component component in Components)
            {
                if (component is Control)
                    ((Control)component).Show();
                else if (component is ToolStripItem)
                    ((ToolStripItem)component).Visible = true;
            }
            visible = true;
        }

        public void Hide()
        {
            foreach (Component component in Components)
            {
                if (component is Control)
                    ((Control)component).Hide();
                else if (component is ToolStripItem)
                    ((ToolStripItem)component).Visible = false;
            }
            visible = false;
        }

        #endregion // Methods

        #region Fields

        /// <summary>
        /// The string that identifies this group of components.
        /// </summary>
        string tag;
        /// <summary>
        /// The list of components that have this tag.
        /// </summary>
        List<Component> components = new List<Component>();

        /// <summary>
        /// Starts true without inspecting the components, so Visible reports true until this
        /// group's Hide is called, even if its controls were hidden by other means.
        /// </summary>
        bool visible = true;

        #endregion // Fields
    }




    /// <summary>
    /// A component that allows groups of controls defined in the designer to be quickly shown or
    /// hidden in the code. Controls are associated with groups by defining a Tag property for each
    /// control that corresponds with the name you would like to give the group. To add controls from
    /// more than one group, just separate the group names with a comma in the control's Tag property.
    /// </summary>
public class VisibilityController : Component
    {
        #region Constructors

        public VisibilityController()
        {
            readOnlyHidden = new ReadOnlyCollection<string>(hidden);
        }

        #endregion // Constructors

        #region Properties

        public IList<ComponentTag> ComponentTags { get { return componentTags; } }



        /// <summary>
        /// The control whose children we implicitly manage based on Tag properties.
        /// </summary>
        public Control ParentControl
        {
            get
            {
                return parentControl;
            }
            set
            {
                // Assigning a parent rebuilds the groups immediately; assigning null leaves no
                // groups.
                parentControl = value;
                Refresh();
            }
        }

        #endregion // Properties

        #region Methods

        /// <summary>
        /// Recalculates our list of controls based on whatever control has been assigned
        /// to the ParentControl property of this class.
        /// </summary>
        public void Refresh()
        {
            // Clearing first means groups found under an earlier parent never carry over, and
            // every rebuilt group starts with Visible set to true.
            ComponentTags.Clear();
            if (ParentControl != null)
                AddChildControls(ParentControl);
        }

        private void AddChildControls(Control parent)
        {
            foreach (Control control in parent.Controls)
            {
                //Recursively iterate the child controls of this control.
                AddComponent(control, control.Tag);
                // ToolStrip items are components rather than controls, so they do not appear in
                // Controls and are added here separately.
                if (control is ToolStrip)
                    foreach (ToolStripItem item in ((ToolStrip)control).Items)
                        AddComponent(item, item.Tag);
                AddChildControls(control);
            }
        }

        private void AddComponent(Component component, object tag)
        {
            if (tag != null)
            {
                // Names are split on commas but not trimmed, so a Tag of "Edit, View" makes groups
                // named "Edit" and " View", the second with a leading space.
                string[] tags = tag.ToString().Split(',');

                foreach (string s in tags)
                {
                    // A fresh instance serves as the lookup key. When an equal group already
                    // exists, the component goes into that group instead, so each name appears
                    // only once in ComponentTags.
                    ComponentTag componentTag = new ComponentTag(s);
                    bool exists = ComponentTags.Contains(componentTag);
                    if (exists)
                        componentTag = ComponentTags[ComponentTags.IndexOf(componentTag)];
                    componentTag.Components.Add(component);
                    if (!exists)
                        ComponentTags.Add(componentTag);
                }
            }

            // Drop-down children are visited whether or not the parent item had a tag, so untagged
            // menus still expose their tagged sub-items.
            if (component is ToolStripDropDownItem)
            {
                ToolStripDropDownItem dropDown = (ToolStripDropDownItem)component;
                if (dropDown.HasDropDownItems)
                    foreach (ToolStripItem item in dropDown.DropDownItems)
                        AddComponent(item, item.Tag);
            }
        }

        /// <summary>
        /// Matching is exact and case-sensitive on the stored name, and names with no group are
        /// skipped without error.
        /// </summary>
        public void Show(params string[] tags)
        {
            foreach (string tag in tags)
            {
                ComponentTag componentTag = ComponentTags.FirstOrDefault(compTag => compTag.Tag == tag);
                if (componentTag != null)
                    componentTag.Show();
            }
        }

        public void ShowAll()
        {
            foreach (ComponentTag componentTag in ComponentTags)
                componentTag.Show();
        }

        public void Hide(params string[] tags)
        {
            foreach (string tag in tags)
            {
                ComponentTag componentTag = ComponentTags.FirstOrDefault(compTag => compTag.Tag == tag);
                if (componentTag != null)
                    componentTag.Hide();
            }
        }

        public void HideAll()
        {
            foreach (ComponentTag componentTag in ComponentTags)
                componentTag.Hide();
        }

        /// <summary>
        /// Unlike Show and Hide, this throws for a name that has no group, so the caller must use a
        /// name that was found in the tree at the last Refresh.
        /// </summary>
        public bool IsVisible(string tag)
        {
            ComponentTag componentTag = ComponentTags.FirstOrDefault(compTag => compTag.Tag == tag);
            if (componentTag != null)
                return componentTag.Visible;
            throw new ArgumentException("The tag specified does not exist.");
        }

        #endregion // Methods

        #region Fields

        /// <summary>
        /// The control whose children we implicitly manage.
        /// </summary>
        private Control parentControl;

        List<ComponentTag> componentTags = new List<ComponentTag>();

        List<string> hidden = new List<string>();
        ReadOnlyCollection<string> readOnlyHidden;
        #endregion // Fields
    }
}
