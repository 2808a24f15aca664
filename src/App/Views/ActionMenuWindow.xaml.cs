/*
 * Shows a floating menu of grouped action buttons over the owner window, optionally with an image
 * above it. On load the window covers the owner's bounds (or the work area when the owner is
 * maximized or absent), sizes the menu, loads the image, builds the buttons with ShowItems, then
 * positions the popup near the anchor and animates it open. Clicking an item either replaces the
 * list with that item's sub-actions under a header, or stores the item's callback and starts the
 * close animation. Cancel restores the top-level groups, while backdrop clicks and Escape close
 * the window.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;

namespace App.Views
{
    /// <summary>
    /// Menú de acciones flotante sobre la ventana propietaria.
    /// </summary>
    public sealed partial class ActionMenuWindow
    {
        #region Miembros privados

        /// <summary>
        /// Top-level groups, never null after construction, shown on load and again on cancel.
        /// </summary>
        private readonly List<ItemList> groups;
        private readonly string imagePath;
        /// <summary>
        /// Anchor in screen coordinates, converted to window coordinates in PositionPopup.
        /// </summary>
        private readonly Point anchorPoint;
        /// <summary>
        /// Set once the close animation starts, so later close requests are ignored.
        /// </summary>
        private bool isClosing;
        /// <summary>
        /// Callback of the chosen item, set only when a leaf item is clicked.
        /// </summary>
        private Action onClosed;

        #endregion Miembros privados

        #region Constructor

        internal ActionMenuWindow(List<ItemList> groups, string imagePath, Point anchorPoint)
        {
            InitializeComponent();

            // A null list becomes empty so ShowItems can enumerate it on load and cancel.
            this.groups = groups ?? new List<ItemList>();
            this.imagePath = imagePath;
            this.anchorPoint = anchorPoint;
        }

        #endregion Constructor

        #region Miembros públicos

        /// <summary>
        /// Returns the callback of the clicked leaf item, or null if the menu was dismissed by
        /// backdrop or Escape without a choice.
        /// </summary>
        public Action GetOnClosed()
        {
            return onClosed;
        }

        private void SetOnClosed(Action callback)
        {
            onClosed = callback;
        }

        #endregion Miembros públicos

        #region Miembros privados

        private void OnLoaded(
            object sender,
            RoutedEventArgs e)
        {
            // The window defaults to the work area; a non-maximized owner narrows it to the
            // owner's own bounds.
            var area = SystemParameters.WorkArea;

            if (Owner != null)
            {
                if (Owner.WindowState == WindowState.Maximized)
                {
                    area = SystemParameters.WorkArea;
                }
                else
                {
                    area = new Rect(Owner.Left, Owner.Top, Owner.ActualWidth, Owner.ActualHeight);
                }
            }

            Left = area.Left;
            Top = area.Top;

            Width = area.Width;
            Height = area.Height;

            // The menu takes 78% of the width, capped at 360: a 400-wide window gives 312, a
            // 600-wide one gives 360. The image takes at most 30% or 150, so 120 for a 400-wide
            // window.
            var menuWidth = Math.Min(Width * 0.78, 360d);
            var imageMaxWidth = Math.Min(Width * 0.30, 150d);

            menuBorder.Width = menuWidth;

            // Leaves 32 units of margin but never drops below 200; a 500-high window gives 468.
            var maxMenuHeight = Math.Max(200d, Height - 32d);

            scrollViewer.MaxHeight = maxMenuHeight;

            var hasImage = false;

            // A missing or unreadable file leaves hasImage false, so the image is collapsed
            // instead of the load failing.
            if (!string.IsNullOrEmpty(imagePath) && File.Exists(imagePath))
            {
                try
                {
                    var bitmap = new BitmapImage();

                    bitmap.BeginInit();
                    // OnLoad reads the whole file during EndInit, so the file is not kept open
                    // afterwards.
                    bitmap.CacheOption = BitmapCacheOption.OnLoad;
                    bitmap.UriSource = new Uri(imagePath, UriKind.Absolute);
                    bitmap.EndInit();

                    iconImage.Source = bitmap;

                    hasImage = true;
                }
                catch
                {
                }
            }

            // Items must exist before measuring, because the room left for the image depends on
            // the menu's measured height.
            ShowItems(groups, false, null);

            if (hasImage)
            {
                menuBorder.Measure(new Size(menuWidth, maxMenuHeight));

                var menuHeight = menuBorder.DesiredSize.Height;
                // With a 468 limit and a 380-high menu, 468 - 380 - 24 = 64, so the image is kept
                // at most 64 high; a 400-high menu leaves 44, under 56, so the image is hidden.
                var availableHeight = maxMenuHeight - menuHeight - 24d;

                if (availableHeight < 56d)
                {
                    iconImage.Visibility = Visibility.Collapsed;
                }
                else
                {
                    iconImage.MaxWidth = imageMaxWidth;
                    iconImage.MaxHeight = availableHeight;
                }
            }
            else
            {
                iconImage.Visibility = Visibility.Collapsed;
            }

            // Positioning runs after the image is sized or hidden, since the popup's measured size
            // includes it.
            PositionPopup();
            AnimateOpen();
        }

        private void PositionPopup()
        {
            popupPanel.Measure(new Size(Width, Height));

            var popupSize = popupPanel.DesiredSize;
            var menuHeight = menuBorder.DesiredSize.Height;
            // The popup holds the image above the menu, so the extra height over the menu is the
            // image's.
            var imageHeight = Math.Max(0d, popupSize.Height - menuHeight);

            Point point;

            try
            {
                // PointFromScreen throws when the window has no presentation source; the popup
                // then starts from the window centre.
                point = PointFromScreen(anchorPoint);
            }
            catch
            {
                point = new Point(Width / 2, Height / 2);
            }

            var left = point.X;
            // Shifting up by the image height lines the menu's top edge, not the image's, up with
            // the anchor.
            var top = point.Y - imageHeight;

            // Keeps an 8-unit margin: a 400-wide window with a 312-wide popup gives maxLeft 80, so
            // an anchor at x 200 ends at 80; a popup wider than the window still starts at 8.
            var maxLeft = Math.Max(8d, Width - popupSize.Width - 8d);
            var maxTop = Math.Max(8d, Height - popupSize.Height - 8d);

            left = Math.Min(Math.Max(left, 8d), maxLeft);
            top = Math.Min(Math.Max(top, 8d), maxTop);

            popupPanel.Margin = new Thickness(left, top, 0d, 0d);
            // Scaling grows from the join between image and menu; a zero-height popup falls back
            // to the centre.
            popupPanel.RenderTransformOrigin = new Point(0.5, popupSize.Height > 0d ? (imageHeight / popupSize.Height) : 0.5);
        }

        private void ShowItems(
            List<ItemList> itemGroups,
            bool showHeader,
            string headerTitle)
        {
            // Rebuilds the list from scratch, for both the top level and a submenu.
            itemsPanel.Children.Clear();
            headerGrid.Visibility = showHeader ? Visibility.Visible : Visibility.Collapsed;
            headerText.Text = headerTitle ?? string.Empty;

            var isFirstGroup = true;

            // Null or empty groups are skipped before the separator check, so group separators
            // appear only between groups that render.
            foreach (var group in itemGroups)
            {
                if (group == null || !group.HasItems())
                {
                    continue;
                }

                if (!isFirstGroup)
                {
                    itemsPanel.Children.Add(CreateGroupSeparator());
                }

                isFirstGroup = false;

                var isFirstItem = true;

                foreach (var item in group.Items)
                {
                    // Thin separators go between items of one group, never before the first.
                    if (!isFirstItem)
                    {
                        itemsPanel.Children.Add(CreateItemSeparator());
                    }

                    isFirstItem = false;
                    itemsPanel.Children.Add(CreateItemButton(item));
                }
            }
        }

        /// <summary>
        /// A tinted 8-unit band that separates groups.
        /// </summary>
        private Border CreateGroupSeparator()
        {
            return new Border
            {
                Height = 8d,
                Background = new SolidColorBrush(
                    Color.FromArgb(20, 0, 0, 0))
            };
        }

        /// <summary>
        /// A hairline indented 18 units to line up with the item text.
        /// </summary>
        private Border CreateItemSeparator()
        {
            return new Border
            {
                Height = 0.5d,
                Margin = new Thickness(18d, 0d, 0d, 0d),
                Background = new SolidColorBrush(
                    Color.FromArgb(26, 0, 0, 0))
            };
        }

        /// <summary>
        /// Modal wins over default; each case looks up a brush resource and falls back to a fixed
        /// colour.
        /// </summary>
        private Brush GetForeground(DialogRequest request)
        {
            if (request.GetIsModal())
            {
                return FindBrush(CallerCheck.GetString(1061143089), Colors.SeaGreen);
            }

            if (request.GetIsDefault())
            {
                return FindBrush(CallerCheck.GetString(1061143124), Colors.Red);
            }

            return FindBrush(CallerCheck.GetString(1061143157), Colors.Black);
        }

        /// <summary>
        /// A missing resource or a non-brush value yields a new solid brush of the fallback colour.
        /// </summary>
        private Brush FindBrush(string key, Color fallback)
        {
            return TryFindResource(key) as Brush ?? new SolidColorBrush(fallback);
        }

        private Button CreateItemButton(DialogRequest request)
        {
            var foreground = GetForeground(request);

            // Text fills the star column; detail text, chevron and icon use auto columns, so
            // absent ones take no width.
            var content = new Grid
            {
                Height = 56d
            };

            content.ColumnDefinitions.Add(new ColumnDefinition
            {
                Width = new GridLength(1d, GridUnitType.Star)
            });
            content.ColumnDefinitions.Add(new ColumnDefinition
            {
                Width = GridLength.Auto
            });
            content.ColumnDefinitions.Add(new ColumnDefinition
            {
                Width = GridLength.Auto
            });
            content.ColumnDefinitions.Add(new ColumnDefinition
            {
                Width = GridLength.Auto
            });

            var textBlock = new TextBlock
            {
                Text = request.Text,
                Margin = new Thickness(18d, 0d, 0d, 0d),
                VerticalAlignment = VerticalAlignment.Center,
                FontSize = 17d,
                TextTrimming = TextTrimming.CharacterEllipsis,
                Foreground = foreground,
                FontWeight = request.GetIsModal() ? FontWeights.SemiBold : FontWeights.Normal
            };

            Grid.SetColumn(textBlock, 0);
            content.Children.Add(textBlock);

            if (!string.IsNullOrEmpty(request.GetIconName()))
            {
                var detailText = new TextBlock
                {
                    Text = request.GetIconName(),
                    Margin = new Thickness(8d, 0d, 8d, 0d),
                    VerticalAlignment = VerticalAlignment.Center,
                    FontSize = 14d,
                    Foreground = FindBrush(CallerCheck.GetString(1061142934), Colors.Gray)
                };

                Grid.SetColumn(detailText, 1);
                content.Children.Add(detailText);
            }

            // Items with GetIsVisible true get a chevron, and OnItemClick opens their sub-actions
            // instead of closing.
            if (request.GetIsVisible())
            {
                var chevron = CreateIcon(CallerCheck.GetString(1061142965), FindBrush(CallerCheck.GetString(1061142934), Colors.Gray), 12d, 14d);

                chevron.Margin = new Thickness(0d, 0d, 8d, 0d);
                chevron.VerticalAlignment = VerticalAlignment.Center;

                Grid.SetColumn(chevron, 2);
                content.Children.Add(chevron);
            }

            // The GetCaption value is used as the icon path, tinted with the item's text colour.
            if (!string.IsNullOrEmpty(request.GetCaption()))
            {
                var icon = CreateIcon(request.GetCaption(), foreground, 22d, 22d);

                icon.Margin = new Thickness(0d, 0d, 18d, 0d);
                icon.VerticalAlignment = VerticalAlignment.Center;

                Grid.SetColumn(icon, 3);
                content.Children.Add(icon);
            }

            // Unlike FindBrush, FindResource throws if the style is missing; Tag carries the
            // request for OnItemClick.
            var button = new Button
            {
                Style = (Style)FindResource(CallerCheck.GetString(1061142983)),
                Content = content,
                Tag = request
            };

            button.Click += OnItemClick;

            return button;
        }

        /// <summary>
        /// Draws a rectangle in the given brush masked by the bitmap's alpha, so the icon takes the
        /// tint colour. If loading fails, the fill turns transparent and the icon leaves an empty
        /// space of the same size.
        /// </summary>
        private Rectangle CreateIcon(
            string path,
            Brush fill,
            double width,
            double height)
        {
            var rectangle = new Rectangle
            {
                Width = width,
                Height = height,
                Fill = fill
            };

            try
            {
                var bitmap = new BitmapImage();

                bitmap.BeginInit();
                bitmap.CacheOption = BitmapCacheOption.OnLoad;
                bitmap.UriSource = GetIconUri(path);
                bitmap.EndInit();

                rectangle.OpacityMask = new ImageBrush(bitmap)
                {
                    Stretch = Stretch.Uniform
                };
            }
            catch
            {
                rectangle.Fill = Brushes.Transparent;
            }

            return rectangle;
        }

        /// <summary>
        /// Paths with the first prefix are used as absolute URIs as they are; others get the
        /// leading prefix if absent, then the base prefix.
        /// </summary>
        private static Uri GetIconUri(string path)
        {
            if (path.StartsWith(CallerCheck.GetString(1061143027)))
            {
                return new Uri(path, UriKind.Absolute);
            }

            if (!path.StartsWith(CallerCheck.GetString(1061137075)))
            {
                path = CallerCheck.GetString(1061137075) + path;
            }

            return new Uri(CallerCheck.GetString(1061143015) + path, UriKind.Absolute);
        }

        private void OnItemClick(
            object sender,
            RoutedEventArgs e)
        {
            // Clicks from anything but a button tagged with a request are ignored.
            if (!(sender is Button button))
            {
                return;
            }

            if (!(button.Tag is DialogRequest request))
            {
                return;
            }

            // Items with sub-actions switch the list in place and keep the window open.
            if (request.GetIsVisible())
            {
                ShowItems(request.GetActions(), true, request.GetHelpText());
                return;
            }

            // The callback is stored before the close starts, so it is available once the window
            // closes.
            SetOnClosed(request.GetCallback());
            AnimateClose();
        }

        /// <summary>
        /// Cancel goes back to the top-level list rather than closing.
        /// </summary>
        private void OnCancelClick(
            object sender,
            RoutedEventArgs e)
        {
            ShowItems(groups, false, null);
        }

        private void OnBackdropMouseDown(
            object sender,
            MouseButtonEventArgs e)
        {
            AnimateClose();
        }

        /// <summary>
        /// The preview handler catches Escape before focused buttons can, and marks it handled.
        /// </summary>
        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            base.OnPreviewKeyDown(e);

            if (e.Key != Key.Escape)
            {
                return;
            }

            e.Handled = true;
            AnimateClose();
        }

        #endregion Miembros privados

        /// <summary>
        /// Scales the popup from 97% to 100% over 0.10 s with an ease-out, and fades the backdrop
        /// from 0 to 0.12 over 0.08 s.
        /// </summary>
        private void AnimateOpen()
        {
            scaleTransform.ScaleX = 0.97d;
            scaleTransform.ScaleY = 0.97d;

            var easing = new CubicEase
            {
                EasingMode = EasingMode.EaseOut
            };

            var animation = new DoubleAnimation(0.97d, 1d, TimeSpan.FromSeconds(0.10d))
            {
                EasingFunction = easing
            };

            scaleTransform.BeginAnimation(ScaleTransform.ScaleXProperty, animation);
            scaleTransform.BeginAnimation(ScaleTransform.ScaleYProperty, animation);

            backdrop.BeginAnimation(
                OpacityProperty,
                new DoubleAnimation(0d, 0.12d, TimeSpan.FromSeconds(0.08d)));
        }

        private void AnimateClose()
        {
            if (isClosing)
            {
                return;
            }

            isClosing = true;

            // Fades from the current opacity, so a close during the open animation starts where
            // the fade is; Close runs only when the fade completes.
            var animation = new DoubleAnimation(
                backdrop.Opacity,
                0d,
                TimeSpan.FromSeconds(0.07d));

            animation.Completed += (
                sender,
                args) => Close();

            backdrop.BeginAnimation(OpacityProperty, animation);
        }
    }
}
