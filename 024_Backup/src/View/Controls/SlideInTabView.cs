/*
 * Canvas that shows one child at a time and swaps children by easing the outgoing one out and the
 * incoming one in, using ArtefactAnimator eases on each child's TranslateTransform. New children
 * start hidden at the top-left; SetCurrentSlide shows a first slide and ShowContent then animates
 * from the current slide to another. Z-order keeps the incoming slide above a colored mask strip
 * and the outgoing one below it. The mask sits just outside the edge the incoming slide enters
 * from.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Artefact.Animation;
using Canvas = System.Windows.Controls.Canvas;
using Panel = System.Windows.Controls.Panel;

namespace Backup.View.Controls
{
	class SlideInTabView : Canvas
	{
		public enum Direction
		{
			Top,
			Left,
			Bottom,
			Right
		}

		enum Position
		{
			Mask,
			Foreground,
			Background,
			Inactive,
		}
		
		/// <summary>
		/// The SlideDirection setter runs ArrangeMask before _mask exists; its null check skips
		/// that call, and ArrangeOverride places the mask later.
		/// </summary>
		public SlideInTabView()
		{
			SlideDirection = Direction.Right;

			_mask = new Grid
						{
							Background = new SolidColorBrush(MaskColor)
						};

			Panel.SetZIndex(_mask, GetPostion(Position.Mask));

			SetLeft(_mask, 0d);
			SetTop(_mask, 0d);

			// OnVisualChildrenChanged returns early for the mask, so it is not hidden like a
			// slide.
			Children.Add(_mask);
		}

		private static Direction OppositeDirection(Direction direction)
		{
			switch (direction)
			{
				case Direction.Top:
					return Direction.Bottom;
				case Direction.Left:
					return Direction.Right;
				case Direction.Bottom:
					return Direction.Top;
				case Direction.Right:
					return Direction.Left;
			}

			return Direction.Right;
		}

		/// <summary>
		/// Foreground 4 over Mask 3 over Background 2 over Inactive 1: an incoming slide covers the
		/// mask, and the mask covers an outgoing slide.
		/// </summary>
		private static int GetPostion(Position position)
		{
			switch (position)
			{
				case Position.Mask:
					return 3;
				case Position.Foreground:
					return 4;
				case Position.Background:
					return 2;
				case Position.Inactive:
					return 1;
			}

			return 0;
		}

		public Color MaskColor
		{
			get { return Colors.Green; }
			set
			{
				_mask.Background = new SolidColorBrush(value);
			}
		}

		/// <summary>
		/// Succeeds only while no slide is current; _currentSlide is never reset to null, so once a
		/// non-null element has been shown every call returns false.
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

		/// <summary>
		/// Requires a current slide. With SlideDirection Right, the outgoing slide gets the
		/// opposite, Left, and eases to X = ActualWidth + Offset, while the new slide starts at
		/// that X and eases to 0.
		/// </summary>
		public void ShowContent(UIElement element)
		{
			SlideOut(_currentSlide, OppositeDirection(SlideDirection), 0.4);
			SlideIn(element, SlideDirection, 0.4);
		}

		/// <summary>
		/// Dropping to the Background layer first puts the element under the mask while it moves
		/// one panel size plus Offset away; the ease needs the TranslateTransform set when the
		/// child was added or slid in.
		/// </summary>
		private void SlideOut(UIElement element, Direction direction, double time)
		{
			Panel.SetZIndex(element, GetPostion(Position.Background));
			EaseObject ease;

			switch (direction)
			{
				case Direction.Top:
					ease = ArtefactAnimator.
						AddEase(element.RenderTransform,
								TranslateTransform.YProperty,
								ActualHeight + Offset,
								time, GetTransitionType());
					break;
				case Direction.Right:
					ease = ArtefactAnimator.
						AddEase(element.RenderTransform,
								TranslateTransform.XProperty,
								-ActualWidth - Offset,
								time, GetTransitionType());
					break;
				case Direction.Bottom:
					ease = ArtefactAnimator.
						AddEase(element.RenderTransform,
								TranslateTransform.YProperty,
								-ActualHeight - Offset,
								time, GetTransitionType());
					break;
				case Direction.Left:
					ease = ArtefactAnimator.
						AddEase(element.RenderTransform,
								TranslateTransform.XProperty,
								ActualWidth + Offset,
								time, GetTransitionType());
					break;
				default:
					throw new NotImplementedException("No GetStoryboard for " + direction);
			}
		
			ease.Data = element;
			ease.Complete += OnSlideOutComplete;
		}

		/// <summary>
		/// Hides the slid-out element, which also moves it to the Inactive layer.
		/// </summary>
		private void OnSlideOutComplete(EaseObject easeObject, double percent)
		{
			Hide(easeObject.Data as UIElement);
		}

		/// <summary>
		/// Stops eases on the old transform, makes the element current on the Foreground layer,
		/// then starts it one panel size plus Offset outside: ActualHeight 200, Offset 10 and Top
		/// give Y -210 easing to 0.
		/// </summary>
		private void SlideIn(UIElement element, Direction direction, double time)
		{
			ArtefactAnimator.StopEase(element.RenderTransform);
			
			Show(element);

			switch (direction)
			{
				case Direction.Top:
					element.RenderTransform = new TranslateTransform(0, -ActualHeight - Offset);
					ArtefactAnimator.AddEase(element.RenderTransform,
											 TranslateTransform.YProperty,
											 0,
											 time, GetTransitionType());
					break;
				case Direction.Right:
					element.RenderTransform = new TranslateTransform(ActualWidth + Offset, 0);

					ArtefactAnimator.AddEase(element.RenderTransform,
											 TranslateTransform.XProperty,
											 0,
											 time, GetTransitionType());
					break;
				case Direction.Bottom:
					element.RenderTransform = new TranslateTransform(0, ActualHeight + Offset);
					ArtefactAnimator.AddEase(element.RenderTransform,
											 TranslateTransform.YProperty,
											 0,
											 time, GetTransitionType());
					break;
				case Direction.Left:
					element.RenderTransform = new TranslateTransform(-ActualWidth - Offset, 0);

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
		/// Each slide is measured again against availableSize after the Canvas pass, and the panel
		/// claims the whole available size.
		/// </summary>
		protected override Size MeasureOverride(Size availableSize)
		{
			base.MeasureOverride(availableSize);
			_mask.Measure(availableSize);

			foreach (UIElement child in InternalChildren)
			{
				if (!child.Equals(_mask))
				{
					child.Measure(availableSize);
				}
			}

			return availableSize;
		}

		/// <summary>
		/// Slides are stretched over the whole panel at 0,0; only the mask keeps its own size and
		/// placement.
		/// </summary>
		protected override Size ArrangeOverride(Size finalSize)
		{
			base.ArrangeOverride(finalSize);

			foreach (FrameworkElement child in InternalChildren)
			{
				if (!child.Equals(_mask))
				{
					child.Arrange(new Rect(0, 0, finalSize.Width, finalSize.Height));
				}
			}

			ArrangeMask();
			return finalSize;
		}

		protected override void OnVisualChildrenChanged(DependencyObject visualAdded,
													    DependencyObject visualRemoved)
		{
			if (Equals(visualAdded, _mask))
			{
				return;
			}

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
		
		private static PercentHandler GetTransitionType()
		{
			return AnimationTransitions.SineEaseIn;
		}

		private void Show(UIElement element)
		{
			if (element == null)
			{
				return;
			}

			element.IsHitTestVisible = true;
			element.Visibility = Visibility.Visible;

			_currentSlide = element;
			Panel.SetZIndex(element, GetPostion(Position.Foreground));
		}

		private void Hide(UIElement element)
		{
			if (element == null)
			{
				return;
			}

			element.IsHitTestVisible = false;
			element.Visibility = Visibility.Hidden;
			Panel.SetZIndex(element, GetPostion(Position.Inactive));
		}

		/// <summary>
		/// The mask is a strip Offset thick along the entry edge, moved out one panel size:
		/// ActualWidth 300, Offset 20 and Right give a full-height strip over X 300 to 320.
		/// </summary>
		private void ArrangeMask()
		{
			if (_mask == null)
			{
				return;
			}

			if (SlideDirection == Direction.Top ||
				SlideDirection == Direction.Bottom)
			{
				_mask.Height = Offset;
				_mask.Width = ActualWidth;
			}
			else
			{
				_mask.Height = ActualHeight;
				_mask.Width = Offset;
			}
			
			switch (SlideDirection)
			{
				case Direction.Left:
					_mask.RenderTransform = new TranslateTransform(-ActualWidth, 0);
					return;
				case Direction.Top:
					_mask.RenderTransform = new TranslateTransform(0, -ActualHeight);
					return;
				case Direction.Right:
					_mask.RenderTransform = new TranslateTransform(ActualWidth, 0);
					return;
				case Direction.Bottom:
					_mask.RenderTransform = new TranslateTransform(0, ActualHeight);
					return;
			}

			throw new NotImplementedException("SlideDirection: " + SlideDirection);
		}

		/// <summary>
		/// Setting SlideDirection or Offset moves the mask at once.
		/// </summary>
		public Direction SlideDirection
		{
			get { return _slideDirection; }
			set
			{
				_slideDirection = value;
				ArrangeMask();
			}
		}

		public double Offset
		{
			get { return _offset; }
			set
			{
				_offset = value;
				ArrangeMask();
			}
		}

		private UIElement _currentSlide;
		private readonly Grid _mask;
		private double _offset;
		private Direction _slideDirection;
	}
}
