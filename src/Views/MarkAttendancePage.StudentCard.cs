/*
 * Builds in code the visual card for one student in the attendance-marking list, and looks up the
 * converters that card needs. The card stacks two rows: an info row (roll badge, name and father
 * name, status code badge) and an action row of P, A and L buttons. Every changing value comes
 * from a binding on the card's binding context, a StudentAttendanceItem, so one template serves
 * every item it is bound to. Taps go back to the page's OnPresentTapped, OnAbsentTapped and
 * OnLeaveTapped handlers through root, carrying the bound item. Because those handlers are reached
 * through root, root must be set before LoadDataTemplate runs.
 */
using maui_welletia.Services;
using StudentItem = maui_welletia.Models.StudentAttendanceItem;
using Microsoft.Maui.Controls.Shapes;

namespace maui_welletia.Views;

public partial class MarkAttendancePage : ContentPage
{
    private sealed partial class StudentCardTemplate
    {
        /// <summary>
        /// Looks up a resource by key, searching root's resources first and then the application's,
        /// so a page-level entry with the same key wins over an app-level one.
        /// </summary>
        private object FindResource(string key)
        {
            // The null-conditional check lets the lookup go on to the application level when root
            // or its Resources is null, instead of throwing.
            if (root?.Resources != null && root.Resources.TryGetValue(key, out var pageValue))
                return pageValue;
            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out var appValue))
                return appValue;
            // Null means the key was found at neither level; callers cast the result straight to a
            // converter type.
            return null;
        }

        /// <summary>
        /// Creates a new card tree on each call and returns it as object. Bindings here use
        /// relative paths, so they resolve against whatever binding context the card later
        /// receives.
        /// </summary>
        internal object LoadDataTemplate()
        {
            var card = new Border
            {
                StrokeThickness = 1,
                Padding = new Thickness(14),
                StrokeShape = new RoundRectangle { CornerRadius = 14 },
                Shadow = new Shadow
                {
                    Brush = Brush.Black,
                    Offset = new Point(0, 2),
                    Radius = 8,
                    Opacity = 0.06f
                }
            };
            // SetAppTheme takes the light-theme value first and the dark-theme value second, so
            // the border colour follows the system theme without any item binding.
            card.SetAppTheme<Brush>(Border.StrokeProperty,
                new SolidColorBrush(Color.FromArgb("#E2E8F0")),
                new SolidColorBrush(Color.FromArgb("#334155")));
            // The MultiBinding passes RowBackgroundColor and then RowBackgroundColorDark to
            // ThemeColorConverter in that order. The item supplies both colours and the converter
            // produces the single value that is used.
            card.SetBinding(VisualElement.BackgroundColorProperty, new MultiBinding
            {
                Converter = (IMultiValueConverter)FindResource("ThemeColorConverter"),
                Bindings = { new Binding(nameof(StudentItem.RowBackgroundColor)),
                             new Binding(nameof(StudentItem.RowBackgroundColorDark)) }
            });

            // PERSONAL INFO ROW
            var rollLabel = new Label
            {
                FontFamily = "LatoBold",
                FontSize = 13,
                TextColor = AccentColor,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            // Roll number shown centred inside a fixed 42 by 42 rounded badge.
            rollLabel.SetBinding(Label.TextProperty, nameof(StudentItem.RollNumber));

            var rollBadge = new Border
            {
                Stroke = Brush.Transparent,
                Padding = 0,
                HeightRequest = 42,
                WidthRequest = 42,
                VerticalOptions = LayoutOptions.Center,
                StrokeShape = new RoundRectangle
                {
                    CornerRadius = 12
                },
                Content = rollLabel
            };
            // Theme-dependent badge fill, with the light value first and the dark value second, as
            // in SetAppTheme above.
            rollBadge.SetAppThemeColor(VisualElement.BackgroundColorProperty,
                Color.FromArgb("#EEF0FF"),
                Color.FromArgb("#0F172A"));
            // Column 0 of infoGrid is Auto width, so the badge takes its requested 42 units.
            Grid.SetColumn(rollBadge, 0);

            var nameLabel = new Label
            {
                FontFamily = "LatoBold",
                FontSize = 14
            };
            nameLabel.SetBinding(Label.TextProperty, nameof(StudentItem.CandidateName));
            // The same two-value theme pattern as the card background, using the item's light and
            // dark text colours.
            nameLabel.SetBinding(Label.TextColorProperty, new MultiBinding
            {
                Converter = (IMultiValueConverter)FindResource("ThemeColorConverter"),
                Bindings = { new Binding(nameof(StudentItem.RowTextColor)),
                             new Binding(nameof(StudentItem.RowTextColorDark)) }
            });

            var fatherLabel = new Label
            {
                FontSize = 11
            };
            // The format string puts a prefix before the father name, so a FatherName of "X" shows
            // as "F: X".
            fatherLabel.SetBinding(Label.TextProperty, new Binding(nameof(StudentItem.FatherName), stringFormat: "F: {0}"));
            fatherLabel.SetBinding(Label.TextColorProperty, new MultiBinding
            {
                Converter = (IMultiValueConverter)FindResource("ThemeColorConverter"),
                Bindings = { new Binding(nameof(StudentItem.RowSubTextColor)),
                             new Binding(nameof(StudentItem.RowSubTextColorDark)) }
            });

            // Name and father name sit in column 1, the Star column, so they take whatever width
            // the two badges leave.
            var infoStack = new VerticalStackLayout
            {
                VerticalOptions = LayoutOptions.Center,
                Spacing = 2,
                Children =
                {
                    nameLabel,
                    fatherLabel
                }
            };
            Grid.SetColumn(infoStack, 1);

            var codeLabel = new Label
            {
                FontFamily = "LatoBold",
                FontSize = 13,
                TextColor = Colors.White,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            // The attendance code is drawn in white on the StatusColor fill set below, so it stays
            // readable only if StatusColor is a dark enough colour.
            codeLabel.SetBinding(Label.TextProperty, nameof(StudentItem.AttCode));

            var statusBadge = new Border
            {
                Stroke = Brush.Transparent,
                Padding = 0,
                HeightRequest = 32,
                WidthRequest = 32,
                VerticalOptions = LayoutOptions.Center,
                StrokeShape = new RoundRectangle
                {
                    CornerRadius = 8
                },
                Content = codeLabel
            };
            // The status badge fill is bound straight to the item's StatusColor, with no theme
            // converter.
            statusBadge.SetBinding(VisualElement.BackgroundColorProperty, nameof(StudentItem.StatusColor));
            Grid.SetColumn(statusBadge, 2);

            // The column widths are Auto, Star and Auto, which keeps both badges at their fixed
            // size at the row's edges. The children are placed by the Grid.SetColumn calls made
            // before this initializer.
            var infoGrid = new Grid
            {
                ColumnSpacing = 12,
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Auto }
                },
                Children =
                {
                    rollBadge,
                    infoStack,
                    statusBadge
                }
            };
            Grid.SetRow(infoGrid, 0);

            // ACTION ROW

            // PRESENT
            var presentLabel = new Label
            {
                Text = "P",
                FontFamily = "LatoBold",
                FontSize = 13,
                HorizontalOptions = LayoutOptions.Center
            };
            // Each button passes its own letter as the converter parameter, so the three shared
            // converters get the option along with its bool flag.
            presentLabel.SetBinding(Label.TextColorProperty, new Binding(nameof(StudentItem.IsPresent),
                converter: (IValueConverter)FindResource("BoolToTextColorConverter"), converterParameter: "P"));

            // Each button gets its own TapGestureRecognizer, subscribed to the matching page
            // handler on root.
            var presentTap = new TapGestureRecognizer();
            presentTap.Tapped += root.OnPresentTapped;
            // The "." path binds CommandParameter to the binding context itself, and MAUI passes
            // it through TappedEventArgs.Parameter, so the handler receives the tapped
            // StudentAttendanceItem.
            presentTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");

            var presentButton = new Border
            {
                Padding = new Thickness(12, 6),
                StrokeShape = new RoundRectangle
                {
                    CornerRadius = 8
                },
                Content = presentLabel
            };
            // Background and stroke both follow IsPresent through converters, so the selected
            // button's look changes when that flag changes and raises a change notification.
            presentButton.SetBinding(VisualElement.BackgroundColorProperty, new Binding(nameof(StudentItem.IsPresent),
                converter: (IValueConverter)FindResource("BoolToColorConverter"), converterParameter: "P"));
            presentButton.SetBinding(Border.StrokeProperty, new Binding(nameof(StudentItem.IsPresent),
                converter: (IValueConverter)FindResource("BoolToStrokeConverter"), converterParameter: "P"));
            // The recognizer sits on the Border rather than the Label, so taps on the padding also
            // count.
            presentButton.GestureRecognizers.Add(presentTap);
            Grid.SetColumn(presentButton, 0);

            // ABSENT
            var absentLabel = new Label
            {
                Text = "A",
                FontFamily = "LatoBold",
                FontSize = 13,
                HorizontalOptions = LayoutOptions.Center
            };
            absentLabel.SetBinding(Label.TextColorProperty, new Binding(nameof(StudentItem.IsAbsent),
                converter: (IValueConverter)FindResource("BoolToTextColorConverter"), converterParameter: "A"));

            var absentTap = new TapGestureRecognizer();
            // Same wiring as the present button, routed to OnAbsentTapped with the IsAbsent flag
            // and the letter "A".
            absentTap.Tapped += root.OnAbsentTapped;
            absentTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");

            var absentButton = new Border
            {
                Padding = new Thickness(12, 6),
                StrokeShape = new RoundRectangle
                {
                    CornerRadius = 8
                },
                Content = absentLabel
            };
            // Each of the three option buttons reads its own flag, so their highlight states are
            // independent and come only from the item.
            absentButton.SetBinding(VisualElement.BackgroundColorProperty, new Binding(nameof(StudentItem.IsAbsent),
                converter: (IValueConverter)FindResource("BoolToColorConverter"), converterParameter: "A"));
            absentButton.SetBinding(Border.StrokeProperty, new Binding(nameof(StudentItem.IsAbsent),
                converter: (IValueConverter)FindResource("BoolToStrokeConverter"), converterParameter: "A"));
            absentButton.GestureRecognizers.Add(absentTap);
            Grid.SetColumn(absentButton, 1);

            // LEAVE
            var leaveLabel = new Label
            {
                Text = "L",
                FontFamily = "LatoBold",
                FontSize = 13,
                HorizontalOptions = LayoutOptions.Center
            };
            leaveLabel.SetBinding(Label.TextColorProperty, new Binding(nameof(StudentItem.IsLeave),
                converter: (IValueConverter)FindResource("BoolToTextColorConverter"), converterParameter: "L"));

            var leaveTap = new TapGestureRecognizer();
            // Same wiring, routed to OnLeaveTapped with the IsLeave flag and the letter "L".
            leaveTap.Tapped += root.OnLeaveTapped;
            leaveTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");

            var leaveButton = new Border
            {
                Padding = new Thickness(12, 6),
                StrokeShape = new RoundRectangle
                {
                    CornerRadius = 8
                },
                Content = leaveLabel
            };
            leaveButton.SetBinding(VisualElement.BackgroundColorProperty, new Binding(nameof(StudentItem.IsLeave),
                converter: (IValueConverter)FindResource("BoolToColorConverter"), converterParameter: "L"));
            leaveButton.SetBinding(Border.StrokeProperty, new Binding(nameof(StudentItem.IsLeave),
                converter: (IValueConverter)FindResource("BoolToStrokeConverter"), converterParameter: "L"));
            leaveButton.GestureRecognizers.Add(leaveTap);
            Grid.SetColumn(leaveButton, 2);

            // Three Auto columns size each button to its padded letter, and HorizontalOptions End
            // pushes the group to the card's right edge.
            var actionGrid = new Grid
            {
                ColumnSpacing = 8,
                HorizontalOptions = LayoutOptions.End,
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = GridLength.Auto }
                },
                Children =
                {
                    presentButton,
                    absentButton,
                    leaveButton
                }
            };
            // Row 1 of the card's content grid puts the action buttons below the info row.
            Grid.SetRow(actionGrid, 1);

            // Both rows are Auto height with 10 units between them, so the card's height follows
            // its content.
            card.Content = new Grid
            {
                RowSpacing = 10,
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto }
                },
                Children =
                {
                    infoGrid,
                    actionGrid
                }
            };

            // The Border is the root of the card, and its binding context is what every binding
            // above resolves against.
            return card;
        }
    }
}
