/*
 * Touches properties, events and methods of Android widgets, MvvmCross controls, collections,
 * commands, the console and delegates. The Xamarin linker then sees them referenced in code and
 * keeps them, though data binding reaches them only through reflection. The handlers and
 * assignments are not meant to do useful work; each method exists only so that its member
 * references compile into the assembly. When a layout binds to a property or event that the linker
 * might strip, add a matching reference here.
 */
using System.Collections.Specialized;
using Android.Runtime;
using Android.Text;
using Android.Views;
using Android.Widget;
using MvvmCross.Binding;
using MvvmCross.Binding.Droid.BindingContext;
using MvvmCross.Binding.Droid.Target;
using MvvmCross.Core.ViewModels;
using MvvmCross.Core.Views;
using MvvmCross.Platform;
using MvvmCross.Platform.Plugins;
using System.Windows.Input;
using MvvmCross.Plugins.Messenger;
using MvvmCross.Plugins.Visibility;
using MvvmCross.Plugins.Color;
using MvvmCross.Platform.Core;
using MvvmCross.Binding.Droid.Views;
using MvvmCross.Binding.Droid;
using MvvmCross.Droid.Platform;
using MvvmCross.Droid.Views;
using com.dallanix.torlemex.logbook.Platform.Wifi;
using TorleMex.Mobile.Shared.Data.Repository;
using TorleMex.Mobile.Shared.Data.Server;
using TorleMex.Mobile.Shared.Data.Storage;
using TorleMex.Mobile.Shared;
using TorleMex.Mobile.Shared.Utilities;
using TorleMex.Mobile.Model;
using Android.Support.V4.View;
using com.dallanix.torlemex.logbook.Platform.Activities;
using System;
using Android.OS;
using com.dallanix.torlemex.logbook.Platform.Credentials;
using Java.IO;
using Xamarin.Essentials;
using MvvmCross.Platform.Droid.Platform;
using ApplicationContext = Android.Content.Context;

namespace com.dallanix.torlemex.logbook
{
    public class LinkerPleaseInclude
    {
        /// <summary>
        /// Keeps the Visibility setter on RTTarget for bindings.
        /// </summary>
        public void IncludeVis(RTTarget target)
        {
            target.Visibility = ViewStates.Visible;
        }

        /// <summary>
        /// Keeps the Click event and both Enabled accessors of RTImageButton; the handler reads and
        /// writes Enabled so both stay referenced.
        /// </summary>
        public void Include(RTImageButton button)
        {
            button.Click += (s, e) =>
            {
                button.Enabled = button.Enabled;
            };
        }

        /// <summary>
        /// Negating Enabled references both its getter and setter in one statement.
        /// </summary>
        public void IncludeEnabled(RTImageButton button)
        {
            button.Enabled = !button.Enabled;
        }

        /// <summary>
        /// Keeps Button.Click and both Text accessors; the null-coalesce forces a read as well as a
        /// write.
        /// </summary>
        public void Include(Button button)
        {
            button.Click += (s, e) => button.Text = button.Text ?? "";
        }

        public void IncludeEnabled(Button button)
        {
            button.Enabled = !button.Enabled;
        }

        /// <summary>
        /// Keeps CheckBox.CheckedChange and both Checked accessors used by two-way binding.
        /// </summary>
        public void Include(CheckBox checkBox)
        {
            checkBox.CheckedChange += (sender, args) =>
            {
                checkBox.Checked = !checkBox.Checked;
            };
        }

        /// <summary>
        /// Keeps the Click event and ContentDescription accessors on the base View type.
        /// </summary>
        public void Include(View view)
        {
            view.Click += (s, e) => view.ContentDescription = view.ContentDescription ?? "";
        }

        /// <summary>
        /// Keeps both text-change events and the Text, Hint and Visibility members used by TextView
        /// bindings.
        /// </summary>
        public void Include(TextView text)
        {
            text.AfterTextChanged += (sender, args) => text.Text = text.Text ?? "";
            
            text.TextChanged += (sender, args) => text.Text = text.Text ?? "";
            text.Hint = text.Hint ?? "";
            text.Visibility = ViewStates.Visible;
        }

        /// <summary>
        /// Keeps ItemSelected, SelectedItem, Visibility and Background on MvvmCross's bindable
        /// spinner.
        /// </summary>
        public void Include(MvxSpinner text)
        {
            text.ItemSelected += (sender, args) => { var cp = text.SelectedItem; };
            text.Visibility = ViewStates.Visible;
            text.Background = text.Background;
        }

        /// <summary>
        /// Keeps the Click and CheckedChange events and the Selected getter of MvxRadioGroup, plus
        /// Visibility and Background.
        /// </summary>
        public void Include(MvxRadioGroup text)
        {
            text.Click += (sender, args) => { var selected = (Java.Lang.Object)text.Selected; };
            text.CheckedChange += (sender, args) => { var selected = (Java.Lang.Object)text.Selected; };
            text.Visibility = ViewStates.Visible;
            text.Background = text.Background;
        }

        /// <summary>
        /// Same member set as the radio group overload, applied to individual RadioButton
        /// instances.
        /// </summary>
        public void Include(RadioButton text)
        {
            text.Click += (sender, args) => { var selected = (Java.Lang.Object)text.Selected; };
            text.CheckedChange += (sender, args) => { var isChecked = (Java.Lang.Object)text.Checked; };
            text.Visibility = ViewStates.Visible;
            text.Background = text.Background;
        }

        /// <summary>
        /// Covers CheckedChange and Checked on the CompoundButton base, which other toggle widgets
        /// inherit.
        /// </summary>
        public void Include(CompoundButton cb)
        {
            cb.CheckedChange += (sender, args) =>
            {
                cb.Checked = !cb.Checked;
            };
        }

        /// <summary>
        /// Keeps ProgressChanged and both Progress accessors for SeekBar bindings.
        /// </summary>
        public void Include(SeekBar sb)
        {
            sb.ProgressChanged += (sender, args) => sb.Progress = sb.Progress + 1;
        }

        /// <summary>
        /// Reads every NotifyCollectionChangedEventArgs property inside string.Format so bound
        /// collections keep their change members; the formatted string is discarded.
        /// </summary>
        public void Include(INotifyCollectionChanged changed)
        {
            changed.CollectionChanged += (s, e) => string.Format("{0}{1}{2}{3}{4}", e.Action, e.NewItems, e.NewStartingIndex, e.OldItems, e.OldStartingIndex);
        }

        /// <summary>
        /// Keeps CanExecuteChanged, CanExecute and Execute, which MvvmCross command bindings call
        /// through the ICommand interface.
        /// </summary>
        public void Include(ICommand command)
        {
            command.CanExecuteChanged += (s, e) => { if (command.CanExecute(null)) command.Execute(null); };
        }

        /// <summary>
        /// Keeps Console.Write, WriteLine and both ForegroundColor accessors; the color parameter
        /// is overwritten and the colors assigned in turn only to reference them.
        /// </summary>
        public void Include(System.ConsoleColor color)
        {
            System.Console.Write("");
            System.Console.WriteLine("");
            color = System.Console.ForegroundColor;
            System.Console.ForegroundColor = System.ConsoleColor.Red;
            System.Console.ForegroundColor = System.ConsoleColor.Yellow;
            System.Console.ForegroundColor = System.ConsoleColor.Magenta;
            System.Console.ForegroundColor = System.ConsoleColor.White;
            System.Console.ForegroundColor = System.ConsoleColor.Gray;
            System.Console.ForegroundColor = System.ConsoleColor.DarkGray;
        }

        /// <summary>
        /// Keeps the two-argument, array and empty-array forms of Delegate.Combine referenced; each
        /// result is discarded.
        /// </summary>
        void DelegateCombine(System.Delegate a, System.Delegate b) { System.Delegate.Combine(a, b); }
    void DelegateCombine(params System.Delegate[] delegates) { System.Delegate.Combine(delegates); }
        void DelegateCombine()
        {
            System.Delegate.Combine();
        }
    }
}
