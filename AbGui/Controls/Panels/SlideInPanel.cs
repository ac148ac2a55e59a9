/*
 * Canvas that gives each child a logical grid cell through attached PositionX and PositionY values
 * and animates between children with ArtefactAnimator eases on their TranslateTransforms. New
 * children start hidden, disabled and untranslated at the top-left; SetCurrentSlide shows a first
 * slide, and ShowContent slides the current one out and the new one in along the axis where their
 * cells differ. Both slides move in the same sense, so the new one pushes the old one away, and a
 * per-side offset adds a gap beyond the panel edge.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Artefact.Animation;

namespace AbGui.Controls.Panels
{
	public class SlideInPanel : Canvas
	{
		public enum Direction
		{
			Top,
			Left,
			Bottom,
			Right
		}

		/// <summary>
		/// Duration passed to every ease started by ShowContent.
		/// </summary>
		private const double SLIDE_LENGTH = 0.4;

		public static readonly DependencyProperty PositionXProperty;

		public static readonly DependencyProperty PositionYProperty;

		/// <summary>
		/// Registered without metadata, so an unset position reads as the int default 0.
		/// </summary>
		static SlideInPanel()
		{
			PositionXProperty = DependencyProperty.RegisterAttached(
				"PositionXProperty",
				typeof (int),
				typeof (SlideInPanel));

			PositionYProperty = DependencyProperty.RegisterAttached(
				"PositionYProperty",
				typeof (int),
				typeof (SlideInPanel));
		}

		public static void SetPositionX(UIElement element, int value)
		{
			element.SetValue(PositionXProperty, value);
		}

		public static int GetPostionX(UIElement element)
		{
			return (int)element.GetValue(PositionXProperty);
		}

		public static void SetPositionY(UIElement element, int value)
		{
			element.SetValue(PositionYProperty, value);
		}

		public static int GetPositionY(UIElement element)
		{
			return (int)element.GetValue(PositionYProperty);
		}

		public double LeftOffset { get; set; }

		public double RightOffset { get; set; }

		public double TopOffset { get; set; }

		public double BottomOffset { get; set; }

		/// <summary>
		/// Every child is measured, and later arranged, at the full panel size at 0,0.
		/// </summary>
		protected override Size MeasureOverride(Size availableSize)
		{
			foreach (var child in InternalChildren)
			{
				((UIElement)child).Measure(availableSize);
			}

			return availableSize;
		}

		protected override Size ArrangeOverride(Size finalSize)
		{
			foreach (FrameworkElement child in InternalChildren)
			{
				child.Arrange(new Rect(0, 0, finalSize.Width, finalSize.Height));
			}

			return finalSize;
		}

		protected override void OnVisualChildrenChanged(DependencyObject visualAdded,
		                                                DependencyObject visualRemoved)
		{
			// A pure removal passes null for visualAdded and returns here.
			if (visualAdded is UIElement == false)
			{
				return;
			}

			var element = visualAdded as UIElement;

			Hide(element);

			element.SetValue(LeftProperty, 0d);
			element.SetValue(TopProperty, 0d);

			element.RenderTransform = new TranslateTransform(0, 0);
		}

		/// <summary>
		/// Succeeds only while no slide is current; as _currentSlide is never reset to null, later
		/// calls return false once a non-null element has been shown.
		/// </summary>
		public bool SetCurrentSlide(UIElement element)
		{
			if (_currentSlide != null)
			{
				return false;
			}

			Show(element);
			return true;
		}

		public void ShowContent(UIElement element)
		{
			// Requires a current slide; reading its positions throws otherwise.
			var currentSlidePosX = (int?)_currentSlide.GetValue(PositionXProperty);
			var currentSlidePosY = (int?)_currentSlide.GetValue(PositionYProperty);
			var elementPosX = (int?)element.GetValue(PositionXProperty);
			var elementPosY = (int?)element.GetValue(PositionYProperty);

			if (currentSlidePosX == null || elementPosX == null)
			{
				throw new MissingFieldException(PositionXProperty.Name);
			}
			else if (currentSlidePosY == null || elementPosY == null)
			{
				throw new MissingFieldException(PositionYProperty.Name);
			}

			// A negative position on either slide leaves that axis out. Example: current X 1 and
			// new X 2 give xf -1; current Y 2 and new Y 1 give yf 1.
			int? xf = (currentSlidePosX < 0 || elementPosX < 0) ? null :
						(currentSlidePosX - elementPosX),
				yf = (currentSlidePosY < 0 || elementPosY < 0) ? null :
						(currentSlidePosY - elementPosY);

			// Throws when both slides share a cell or both axes are left out.
			if ((xf == null || xf == 0) &&
				(yf == null || yf == 0))
			{
				throw new NotImplementedException("No support for sliding in no direction");
			}

			Direction? direction = null;

			// A Y difference wins over an X difference. yf 1 gives Top: the old slide eases down
			// to ActualHeight + TopOffset and the new one comes from above. xf -1 gives Left, so
			// the new slide enters from the right.
			if (yf != null && yf != 0)
			{
				direction = yf > 0 ? Direction.Top : Direction.Bottom;
			}
			else if (xf != null && xf != 0)
			{
				direction = xf > 0 ? Direction.Right : Direction.Left;
			}

			if (direction == null)
			{
				return;
			}

			SlideOut(_currentSlide, direction.Value, SLIDE_LENGTH);
			SlideIn(element, direction.Value, SLIDE_LENGTH);
		}

		private static PercentHandler GetTransitionType()
		{
			return AnimationTransitions.SineEaseIn;
		}

		/// <summary>
		/// Moves the element one panel size plus the offset of the side the incoming slide enters
		/// from, in the same sense SlideIn uses for that direction.
		/// </summary>
		private void SlideOut(UIElement element, Direction direction, double time)
		{
			EaseObject ease;

			switch (direction)
			{
				case Direction.Top:
					ease = ArtefactAnimator.
						AddEase(element.RenderTransform,
						        TranslateTransform.YProperty,
						        ActualHeight + TopOffset,
						        time, GetTransitionType());
					break;
				case Direction.Left:
					ease = ArtefactAnimator.
						AddEase(element.RenderTransform,
								TranslateTransform.XProperty,
								-ActualWidth - RightOffset,
								time, GetTransitionType());
					break;
				case Direction.Bottom:
					ease = ArtefactAnimator.
						AddEase(element.RenderTransform,
								TranslateTransform.YProperty,
								-ActualHeight - BottomOffset,
								time, GetTransitionType());
					break;
				case Direction.Right:
					ease = ArtefactAnimator.
						AddEase(element.RenderTransform,
								TranslateTransform.XProperty,
								ActualWidth + LeftOffset,
								time, GetTransitionType());
					break;
				default:
					throw new NotImplementedException("No GetStoryboard for " + direction);
			}
		
			// Stored so the completion handler knows which slide the finished ease moved.
			ease.Data = element;
			ease.Complete += OnSlideOutComplete;
		}

		private void OnSlideOutComplete(EaseObject easeObject, double percent)
		{
			var element = easeObject.Data as UIElement;

			// The element may have become the current slide again before this ease finished.
			if (element != _currentSlide)
			{
				Hide(element);
			}
		}

		/// <summary>
		/// Makes the element current, then starts it outside the entry edge: ActualWidth 400,
		/// RightOffset 20 and Left put it at X 420, easing to 0.
		/// </summary>
		private void SlideIn(UIElement element, Direction direction, double time)
		{
			Show(element);

			switch (direction)
			{
				case Direction.Top:
					element.RenderTransform = new TranslateTransform(0, -ActualHeight - TopOffset);
					ArtefactAnimator.AddEase(element.RenderTransform,
											 TranslateTransform.YProperty,
											 0,
											 time, GetTransitionType());
					break;
				case Direction.Left:
					element.RenderTransform = new TranslateTransform(ActualWidth + RightOffset, 0);

					ArtefactAnimator.AddEase(element.RenderTransform,
											 TranslateTransform.XProperty,
											 0,
											 time, GetTransitionType());
					break;
				case Direction.Bottom:
					element.RenderTransform = new TranslateTransform(0, ActualHeight + BottomOffset);
					ArtefactAnimator.AddEase(element.RenderTransform,
											 TranslateTransform.YProperty,
											 0,
											 time, GetTransitionType());
					break;
				case Direction.Right:
					element.RenderTransform = new TranslateTransform(-ActualWidth - LeftOffset, 0);

					ArtefactAnimator.AddEase(element.RenderTransform,
											 TranslateTransform.XProperty,
											 0,
											 time, GetTransitionType());
					break;
				default:
					throw new NotImplementedException("No GetStoryboard for " + direction);
			}
		}

		/// <summary>
		/// The only place _currentSlide is assigned; Hide leaves it unchanged, which the check in
		/// OnSlideOutComplete relies on.
		/// </summary>
		private void Show(UIElement element)
		{
			if (element == null)
			{
				return;
			}

			element.IsHitTestVisible = true;
			element.Visibility = Visibility.Visible;
			element.IsEnabled = true;

			_currentSlide = element;
		}

		private void Hide(UIElement element)
		{
			if (element == null)
			{
				return;
			}

			element.IsHitTestVisible = false;
			element.Visibility = Visibility.Hidden;
			element.IsEnabled = false;
		}

		private UIElement _currentSlide;
	}
}
