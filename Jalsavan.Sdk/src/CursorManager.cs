/*
 * Builds WPF cursors from embedded byte resources on first use and keeps them in a static
 * dictionary keyed by CustomCursorType. Every public property goes through EnsureCursor, which
 * calls MakeCursor only when the cache has no entry for that type. MakeCursor wraps the resource
 * bytes in a MemoryStream, constructs the Cursor, and falls back to the system arrow when that
 * fails. Whatever MakeCursor returns, fallback included, is what every later read of that property
 * gets.
 */
using Privotec.UI.Cursor;
using Privotec.Util;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Input;

namespace Jalsavan.Sdk
{
		public static class CursorManager
		{
			/// <summary>
			/// Entries are only ever added: none is replaced or removed. Access has no locking.
			/// </summary>
			private static Dictionary<CustomCursorType, Cursor> _dicCursors = new Dictionary<CustomCursorType, Cursor>();

			public static Cursor Pen
			{
				get
				{
					return EnsureCursor(CustomCursorType.Pen);
				}
			}

			public static Cursor Hand
			{
				get
				{
					return EnsureCursor(CustomCursorType.Hand);
				}
			}

			public static Cursor HandGrab
			{
				get
				{
					return EnsureCursor(CustomCursorType.HandGrab);
				}
			}

			public static Cursor Eraser
			{
				get
				{
					return EnsureCursor(CustomCursorType.Eraser);
				}
			}

			public static Cursor Rectangle
			{
				get
				{
					return EnsureCursor(CustomCursorType.Rectangle);
				}
			}

			public static Cursor EraserHit
			{
				get
				{
					return EnsureCursor(CustomCursorType.EraserHit);
				}
			}

			public static Cursor PrivotecHand
			{
				get
				{
					return EnsureCursor(CustomCursorType.PrivotecHand);
				}
			}

			public static Cursor RulerBlack
			{
				get
				{
					return EnsureCursor(CustomCursorType.RulerBlack);
				}
			}

			public static Cursor RulerWhite
			{
				get
				{
					return EnsureCursor(CustomCursorType.RulerWhite);
				}
			}

			public static Cursor Ellipse
			{
				get
				{
					return EnsureCursor(CustomCursorType.Ellipse);
				}
			}

			public static Cursor Line
			{
				get
				{
					return EnsureCursor(CustomCursorType.Line);
				}
			}

			public static Cursor Text
			{
				get
				{
					return EnsureCursor(CustomCursorType.Text);
				}
			}

			/// <summary>
			/// Example: the first Pen read finds no entry, builds the cursor and stores it. A
			/// second Pen read finds the entry and returns the same instance without touching the
			/// resource.
			/// </summary>
			private static Cursor EnsureCursor(CustomCursorType cursorType)
			{
				if (!_dicCursors.TryGetValue(cursorType, out var value))
				{
					value = MakeCursor(cursorType);
					_dicCursors[cursorType] = value;
				}
				return _dicCursors[cursorType];
			}

			/// <summary>
			/// Maps each type to its own resource bytes. A type with no case below leaves cursor
			/// null.
			/// </summary>
			private static Cursor MakeCursor(CustomCursorType cursorType)
			{
				Cursor cursor = null;
				try
				{
					switch (cursorType)
					{
					case CustomCursorType.Hand:
						// The using block disposes the stream as soon as the Cursor constructor
						// returns. Every case below follows the same pattern with a different
						// resource.
						using (MemoryStream stream = new(CursorResource.hand))
						{
							cursor = new Cursor(stream);
						}
						break;
					case CustomCursorType.HandGrab:
						using (MemoryStream stream = new(CursorResource.handgrab))
						{
							cursor = new Cursor(stream);
						}
						break;
					case CustomCursorType.Pen:
						using (MemoryStream stream = new(CursorResource.pen))
						{
							cursor = new Cursor(stream);
						}
						break;
					case CustomCursorType.Eraser:
						using (MemoryStream stream = new MemoryStream(CursorResource.eraser))
						{
							cursor = new Cursor(stream);
						}
						break;
					case CustomCursorType.EraserHit:
						using (MemoryStream stream = new MemoryStream(CursorResource.eraser_hit))
						{
							cursor = new Cursor(stream);
						}
						break;
					case CustomCursorType.Rectangle:
						using (MemoryStream stream = new MemoryStream(CursorResource.Rectangle))
						{
							cursor = new Cursor(stream);
						}
						break;
					case CustomCursorType.PrivotecHand:
						using (MemoryStream stream = new MemoryStream(CursorResource.privotec_hand))
						{
							cursor = new Cursor(stream);
						}
						break;
					case CustomCursorType.RulerBlack:
						using (MemoryStream stream = new MemoryStream(CursorResource.Ruler_Black))
						{
							cursor = new Cursor(stream);
						}
						break;
					case CustomCursorType.RulerWhite:
						using (MemoryStream stream = new MemoryStream(CursorResource.Ruler_White))
						{
							cursor = new Cursor(stream);
						}
						break;
					case CustomCursorType.Ellipse:
						using (MemoryStream stream = new MemoryStream(CursorResource.Ellipse))
						{
							cursor = new Cursor(stream);
						}
						break;
					case CustomCursorType.Line:
						using (MemoryStream stream = new MemoryStream(CursorResource.Line))
						{
							cursor = new Cursor(stream);
						}
						break;
					case CustomCursorType.Text:
						using (MemoryStream stream = new MemoryStream(CursorResource.Text))
						{
							cursor = new Cursor(stream);
						}
						break;
					}
				}
				catch (Exception ex)
				{
					// The failure is logged and swallowed, so the caller still receives a usable
					// cursor instead of an exception.
					APMLogger.AddQuoteExceptionAndLocal(ex, "CursorManager.MakeCursor");
				}
				// Arrow covers both a load that threw and a type that matched no case.
				return cursor ?? Cursors.Arrow;
			}
		}
}
