/*
 * Turns adornment objects into WPF elements for a text view. The public CreateVisual first checks
 * whether the adornment can draw itself as an IVisualObject. If it can, the drawing goes at the
 * origin of a new Canvas. Otherwise a builder registered per runtime type creates the element. For
 * IMouseSensitive adornments, a keeper object forwards the canvas's mouse events to the adornment
 * with positions relative to the canvas, and keeps the cursor in step both ways until the
 * adornment raises VisualRemoved, which unhooks everything.
 */
using DevExpress.ZenmeRix.Adornments;
using Microsoft.VisualStudio.Text.Editor;
using System;
using System.Collections.Generic;
using System.Windows;

namespace DevExpress.ZenmeRix.MefComponents {
	using System.Windows.Controls;
	using DevExpress.CodeRush.Core;
	using DevExpress.CodeRush.Diagnostics.UserInterface;
	using DevExpress.ZenmeRix.MefComponents.Helpers;
	using DevExpress.ZenmeRix.Platform;
	using DevExpress.ZenmeRix.Platform.Drawing;
	using DevExpress.ZenmeRix.Wpf;
	using Microsoft.VisualStudio.Text.Classification;
	using Microsoft.VisualStudio.Text.Formatting;
	using Point = DevExpress.ZenmeRix.Platform.Drawing.Point;

	/// <summary>
	/// Base for per-type builders that the factory looks up when an adornment is not itself a
	/// visual object.
	/// </summary>
	public abstract class AdornmentVisual {
		public abstract UIElement CreateVisual(IWpfTextView view, TextViewAdornment adornment);
	}
	public class AdornmentVisualFactory {
		/// <summary>
		/// Keyed by the exact runtime type, because lookup uses GetType(), so a subclass of a
		/// registered type finds no entry.
		/// </summary>
		Dictionary<Type, Func<AdornmentVisual>> _VisualFactories;
		public AdornmentVisualFactory() {
			_VisualFactories = new Dictionary<Type, Func<AdornmentVisual>>();
			// LineAdornment is the only type given a builder here.
			RegisterFactory(typeof(LineAdornment), CreateLineAdornmentVisual);
		}
		void RegisterFactory(Type type, Func<AdornmentVisual> factory) {
			// Dictionary.Add throws for a type that is already registered, so each type can have
			// just one builder.
			_VisualFactories.Add(type, factory);
		}
		AdornmentVisual GetAdornmentVisual(Type type) {
			Func<AdornmentVisual> factory;
			// The factory runs on every lookup, so each request gets a fresh AdornmentVisual; an
			// unregistered type gives null.
			if(_VisualFactories.TryGetValue(type, out factory))
				return factory();
			return null;
		}
		AdornmentVisual CreateLineAdornmentVisual() {
			return new LineAdornmentVisual();
		}
		UIElement CreateVisual(IWpfTextView view, TextViewAdornment adornment, IVisualObject visualObj) {
			Canvas host = new Canvas();
			// The adornment's drawing is placed at the top-left of the canvas, so the canvas is
			// the coordinate frame for its mouse positions.
			PlatformEngine.CreateVisualObjectHost<Canvas>(host).Add(new Point(0, 0), visualObj);
			// The keeper is not stored here; the event subscriptions it makes on the canvas and
			// the adornment keep it reachable.
			if(adornment is IMouseSensitive) {
				MouseSensitiveEventsKeeper keeper = new MouseSensitiveEventsKeeper(view, host, (IMouseSensitive)adornment);
				keeper.Setup();
			}
			return host;
		}
		/// <summary>
		/// Returns null for a null adornment, or when the adornment is neither a visual object nor
		/// of a registered type.
		/// </summary>
		public UIElement CreateVisual(IWpfTextView view, TextViewAdornment adornment) {
			if(adornment == null)
				return null;
			// Self-drawing adornments take priority, so a type that is both an IVisualObject and
			// registered never reaches its builder.
			IVisualObject visualObj = adornment as IVisualObject;
			if(visualObj != null)
				return CreateVisual(view, adornment, visualObj);
			Type adornmentType = adornment.GetType();
			AdornmentVisual adornmentVisual = GetAdornmentVisual(adornmentType);
			if(adornmentVisual == null)
				return null;
			return adornmentVisual.CreateVisual(view, adornment);
		}

		/// <summary>
		/// Bridges WPF mouse and cursor events on the host canvas to the adornment's handlers for
		/// the lifetime of one visual.
		/// </summary>
		class MouseSensitiveEventsKeeper {
			Canvas _Host;
			IMouseSensitive _Adornment;
			IWpfTextView _View;
			public MouseSensitiveEventsKeeper(IWpfTextView view, Canvas host, IMouseSensitive adornment) {
				if((host == null) || (adornment == null))
					return;
				_Host = host;
				_Adornment = adornment;
				_View = view;
			}
			void HookEvents() {
				_Host.MouseDown += ehMouseDown;
				_Host.MouseEnter += ehMouseEnter;
				_Host.MouseLeave += ehMouseLeave;
				_Host.MouseMove += ehMouseMove;
				_Host.MouseUp += ehMouseUp;
				// Cursor.Custom is not converted; the host keeps whatever cursor it already has.
				if(_Adornment.Cursor != Cursor.Custom)
					_Host.Cursor = Cursors.ConvertTo<System.Windows.Input.Cursor>(_Adornment.Cursor);
				// The adornment reads and writes its cursor through these two events, which are
				// answered from the host canvas.
				_Adornment.CursorGetter += ehCursorGetter;
				_Adornment.CursorSetter += ehCursorSetter;
				_Adornment.VisualRemoved += ehVisualRemoved;
			}
			void UnHookEvents() {
				_Host.MouseDown -= ehMouseDown;
				_Host.MouseEnter -= ehMouseEnter;
				_Host.MouseLeave -= ehMouseLeave;
				_Host.MouseMove -= ehMouseMove;
				_Host.MouseUp -= ehMouseUp;
				_Adornment.CursorGetter -= ehCursorGetter;
				_Adornment.CursorSetter -= ehCursorSetter;
				_Adornment.VisualRemoved -= ehVisualRemoved;
			}
			EditorMouseEventArgs GetEditorMouseEventArgs(System.Windows.Input.MouseEventArgs e) {
				return EventArgsConverter.GetEditorMouseEventArgs(TextViewServices.GetZenmeRixTextView(_View), e);
			}
			public void Setup() {
				HookEvents();
			}
			/// <summary>
			/// Unhooks first, while the fields are still set, then drops the references so the
			/// canvas, adornment and view can be released.
			/// </summary>
			void ehVisualRemoved(object sender, EventArgs e) {
				UnHookEvents();
				_Adornment = null;
				_Host = null;
				_View = null;
			}
			void ehCursorSetter(DevExpress.CodeRush.Core.CursorEventArgs ea) {
				// A Custom request leaves the host's cursor as it is, matching the rule used when
				// hooking.
				if(ea.Cursor != Cursor.Custom) {
					_Host.Cursor = Cursors.ConvertTo<System.Windows.Input.Cursor>(ea.Cursor);
				}
			}
			void ehCursorGetter(DevExpress.CodeRush.Core.CursorEventArgs ea) {
				// A host with no cursor is reported as Custom, the same value the setter ignores.
				if(_Host.Cursor == null) {
					ea.Cursor = Cursor.Custom;
					return;
				}
				ea.Cursor = Cursors.ConvertFrom(_Host.Cursor);
			}
			void ehMouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e) {
				try {
					EditorMouseEventArgs args = GetEditorMouseEventArgs(e);
					// ClientPoint is relative to the host canvas, not the editor: a press 5 pixels
					// right of the canvas's left edge gives X = 5.
					args.ClientPoint = Point.ConvertFrom(e.GetPosition(_Host));
					_Adornment.OnMouseUp(args);
					// When the adornment sets Cancel, the WPF event is marked handled, so it stops
					// routing onward.
					if(args.Cancel)
						e.Handled = true;
				}
				catch(Exception ex) {
					// Exceptions from the adornment's handler are logged and swallowed, so they
					// never leave the WPF event handler.
					Log.SendExceptionSync(ex);
				}
			}
			void ehMouseMove(object sender, System.Windows.Input.MouseEventArgs e) {
				try {
					EditorMouseEventArgs args = GetEditorMouseEventArgs(e);
					args.ClientPoint = Point.ConvertFrom(e.GetPosition(_Host));
					_Adornment.OnMouseMove(args);
					if(args.Cancel)
						e.Handled = true;
				}
				catch(Exception ex) {
					Log.SendExceptionSync(ex);
				}
			}
			void ehMouseLeave(object sender, System.Windows.Input.MouseEventArgs e) {
				try {
					EditorMouseEventArgs args = GetEditorMouseEventArgs(e);
					args.ClientPoint = Point.ConvertFrom(e.GetPosition(_Host));
					_Adornment.OnMouseLeave(args);
					if(args.Cancel)
						e.Handled = true;
				}
				catch(Exception ex) {
					Log.SendExceptionSync(ex);
				}
			}
			void ehMouseEnter(object sender, System.Windows.Input.MouseEventArgs e) {
				if((_Host == null) || (_Adornment == null))
					return;
				try {
					EditorMouseEventArgs args = GetEditorMouseEventArgs(e);
					args.ClientPoint = Point.ConvertFrom(e.GetPosition(_Host));
					_Adornment.OnMouseEnter(args);
					if(args.Cancel)
						e.Handled = true;
				}
				catch(Exception ex) {
					Log.SendExceptionSync(ex);
				}
			}
			void ehMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e) {
				if((_Host == null) || (_Adornment == null))
					return;
				try {
					EditorMouseEventArgs args = GetEditorMouseEventArgs(e);
					args.ClientPoint = Point.ConvertFrom(e.GetPosition(_Host));
					// A ClickCount of 2 or more calls OnDoubleClick instead of OnMouseDown, so the
					// first press raises OnMouseDown and the second press raises only
					// OnDoubleClick.
					if(e.ClickCount > 1)
						_Adornment.OnDoubleClick(args);
					else
						_Adornment.OnMouseDown(args);
					if(args.Cancel)
						e.Handled = true;
				}
				catch(Exception ex) {
					Log.SendExceptionSync(ex);
				}
			}
		}
	}
}
