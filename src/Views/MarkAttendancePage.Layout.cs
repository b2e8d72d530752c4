/*
 * Builds the attendance page's visual tree in code. The page has a three-row main grid: a class
 * header with a date row, a student list, and a save panel that starts hidden. Three full-screen
 * overlays sit above it, each hidden at first. ZIndex lets the loader (9999) cover the confirm and
 * message dialogs (9997). Buttons and overlay taps are wired to the page's handlers. Colors come
 * as light/dark pairs so they follow the app theme.
 */
using System.Diagnostics.CodeAnalysis;
using Microsoft.Maui.Controls.Shapes;

namespace maui_welletia.Views;

public partial class MarkAttendancePage : ContentPage
{
	private Grid MainContent;
	private Label lblClassName;
	private Label lblSection;
	private DatePicker datePicker;
	private Label lblStudentCount;
	private CollectionView studentList;
	private Grid savePanel;
	private Button btnSaveAttendance;
	/// <summary>
	/// Tapping anywhere on this overlay, including its dim background, calls OnConfirmDismiss, the
	/// same handler as Cancel.
	/// </summary>
	private Grid confirmOverlay;
	private Label lblConfirmDate;
	private Label lblPresentCount;
	private Label lblAbsentCount;
	private Label lblLeaveCount;
	private Grid messageOverlay;
	private Label lblMessageTitle;
	private Label lblMessageText;
	private Grid LoaderOverlay;

	private static readonly Color AccentColor = Color.FromArgb("#3B82F6");
	private static readonly Color OverlayColor = Color.FromArgb("#80000000");

	/// <summary>
	/// Any new field must be assigned in this method and added to this list, or nullable checks
	/// will flag it.
	/// </summary>
	[MemberNotNull(nameof(MainContent), nameof(lblClassName), nameof(lblSection), nameof(datePicker),
		nameof(lblStudentCount), nameof(studentList), nameof(savePanel), nameof(btnSaveAttendance),
		nameof(confirmOverlay), nameof(lblConfirmDate), nameof(lblPresentCount), nameof(lblAbsentCount),
		nameof(lblLeaveCount), nameof(messageOverlay), nameof(lblMessageTitle), nameof(lblMessageText),
		nameof(LoaderOverlay))]
	private void InitializeComponent()
	{
		Resources = new ResourceDictionary
		{
			{ "BoolToColorConverter", new BoolToColorConverter() },
			{ "BoolToStrokeConverter", new BoolToStrokeConverter() },
			{ "BoolToTextColorConverter", new BoolToTextColorConverter() },
			{ "ThemeColorConverter", new ThemeAwareColorConverter() }
		};
		Title = "Mark Attendance";
		SetThemeColor(this, BackgroundColorProperty, "#F0F4F8", "#0F172A");

		// Header card with class and section
		lblClassName = new Label { Text = "", FontFamily = "LatoBold", FontSize = 18 };
		SetThemeColor(lblClassName, Label.TextColorProperty, "#1E293B", "#F1F5F9");

		lblSection = new Label { Text = "", FontSize = 13 };
		SetThemeColor(lblSection, Label.TextColorProperty, "#94A3B8", "#94A3B8");

		var classIcon = new Border
		{
			BackgroundColor = Color.FromArgb("#EBF5FF"),
			Stroke = Brush.Transparent,
			Padding = 0,
			HeightRequest = 48,
			WidthRequest = 48,
			VerticalOptions = LayoutOptions.Center,
			StrokeShape = new RoundRectangle { CornerRadius = 14 },
			Content = new Label
			{
				Text = "\uF19D",
				FontFamily = "FontAwesomeSolid",
				TextColor = AccentColor,
				FontSize = 22,
				HorizontalOptions = LayoutOptions.Center,
				VerticalOptions = LayoutOptions.Center
			}
		};

		var classInfoStack = new VerticalStackLayout
		{
			VerticalOptions = LayoutOptions.Center,
			Spacing = 2,
			Children = { lblClassName, lblSection }
		};
		Grid.SetColumn(classInfoStack, 1);

		var classCard = new Border
		{
			StrokeThickness = 1,
			Padding = 16,
			StrokeShape = new RoundRectangle { CornerRadius = 16 },
			Shadow = new Shadow { Brush = Brush.Black, Offset = new Point(0, 3), Radius = 12, Opacity = 0.08f },
			Content = new Grid
			{
				ColumnSpacing = 14,
				ColumnDefinitions = { new ColumnDefinition(GridLength.Auto), new ColumnDefinition(GridLength.Star) },
				Children = { classIcon, classInfoStack }
			}
		};
		SetThemeColor(classCard, VisualElement.BackgroundColorProperty, "#FFFFFF", "#1E293B");
		SetThemeStroke(classCard, "#E2E8F0", "#334155");

		// Date picker and Show List button
		datePicker = new DatePicker
		{
			Format = "dd-MM-yyyy",
			BackgroundColor = Colors.Transparent,
			HorizontalOptions = LayoutOptions.FillAndExpand
		};
		SetThemeColor(datePicker, DatePicker.TextColorProperty, "#1E293B", "#F1F5F9");

		var dateBorder = new Border
		{
			StrokeThickness = 1,
			Padding = new Thickness(8, 0),
			StrokeShape = new RoundRectangle { CornerRadius = 12 },
			Content = datePicker
		};
		SetThemeStroke(dateBorder, "#E2E8F0", "#334155");
		SetThemeColor(dateBorder, VisualElement.BackgroundColorProperty, "#FFFFFF", "#1E293B");

		var showListButton = new Button
		{
			Text = "Show List",
			BackgroundColor = AccentColor,
			TextColor = Colors.White,
			CornerRadius = 12,
			HeightRequest = 48,
			FontSize = 14,
			FontAttributes = FontAttributes.Bold
		};
		Grid.SetColumn(showListButton, 1);
		showListButton.Clicked += OnShowListClicked;

		var dateRow = new Grid
		{
			ColumnSpacing = 12,
			ColumnDefinitions = { new ColumnDefinition(GridLength.Star), new ColumnDefinition(GridLength.Auto) },
			Children = { dateBorder, showListButton }
		};

		lblStudentCount = new Label { Text = "", FontSize = 13, IsVisible = false };
		SetThemeColor(lblStudentCount, Label.TextColorProperty, "#64748B", "#94A3B8");

		var topSection = new VerticalStackLayout
		{
			Padding = new Thickness(24, 20, 24, 0),
			Spacing = 16,
			Children = { classCard, dateRow, lblStudentCount }
		};
		Grid.SetRow(topSection, 0);

		// Student list
		var emptyTitle = new Label
		{
			Text = "Select a date and tap Show List",
			FontSize = 15,
			FontAttributes = FontAttributes.Bold,
			HorizontalTextAlignment = TextAlignment.Center
		};
		SetThemeColor(emptyTitle, Label.TextColorProperty, "#374151", "#94A3B8");

		var emptySubtitle = new Label
		{
			Text = "Student list will appear here",
			FontSize = 13,
			HorizontalTextAlignment = TextAlignment.Center
		};
		SetThemeColor(emptySubtitle, Label.TextColorProperty, "#6B7280", "#64748B");

		studentList = new CollectionView
		{
			SelectionMode = SelectionMode.None,
			Margin = new Thickness(24, 12, 24, 12),
			ItemsLayout = new LinearItemsLayout(ItemsLayoutOrientation.Vertical) { ItemSpacing = 10 },
			ItemTemplate = new DataTemplate(LoadDataTemplate),
			EmptyView = new VerticalStackLayout
			{
				Spacing = 12,
				HorizontalOptions = LayoutOptions.Center,
				VerticalOptions = LayoutOptions.Center,
				Padding = new Thickness(0, 40),
				Children = { emptyTitle, emptySubtitle }
			}
		};
		Grid.SetRow(studentList, 1);

		// Save panel
		btnSaveAttendance = new Button
		{
			Text = "Save Attendance",
			BackgroundColor = AccentColor,
			TextColor = Colors.White,
			CornerRadius = 14,
			HeightRequest = 52,
			FontSize = 16,
			FontAttributes = FontAttributes.Bold
		};
		btnSaveAttendance.Clicked += OnSaveAttendanceClicked;

		savePanel = new Grid
		{
			Padding = new Thickness(24, 8, 24, 20),
			IsVisible = false,
			Children = { btnSaveAttendance }
		};
		Grid.SetRow(savePanel, 2);

		MainContent = new Grid
		{
			RowDefinitions =
			{
				new RowDefinition(GridLength.Auto),
				new RowDefinition(GridLength.Star),
				new RowDefinition(GridLength.Auto)
			},
			Children = { topSection, studentList, savePanel }
		};

		// Confirm overlay
		var confirmIcon = new Border
		{
			Stroke = Brush.Transparent,
			Padding = 0,
			HeightRequest = 56,
			WidthRequest = 56,
			HorizontalOptions = LayoutOptions.Center,
			Margin = new Thickness(0, 24, 0, 0),
			StrokeShape = new RoundRectangle { CornerRadius = 16 },
			Content = new Label
			{
				Text = "\uF058",
				FontFamily = "FontAwesomeSolid",
				TextColor = AccentColor,
				FontSize = 24,
				HorizontalOptions = LayoutOptions.Center,
				VerticalOptions = LayoutOptions.Center
			}
		};
		SetThemeColor(confirmIcon, VisualElement.BackgroundColorProperty, "#EBF5FF", "#0F172A");

		var confirmTitle = new Label
		{
			Text = "Confirm Attendance",
			FontSize = 20,
			FontFamily = "LatoBold",
			HorizontalTextAlignment = TextAlignment.Center
		};
		SetThemeColor(confirmTitle, Label.TextColorProperty, "#1E293B", "#F1F5F9");

		lblConfirmDate = new Label { Text = "", FontSize = 13, HorizontalTextAlignment = TextAlignment.Center };
		SetThemeColor(lblConfirmDate, Label.TextColorProperty, "#94A3B8", "#64748B");

		lblPresentCount = new Label { Text = "0", FontFamily = "LatoBold", FontSize = 22, HorizontalTextAlignment = TextAlignment.Center };
		lblAbsentCount = new Label { Text = "0", FontFamily = "LatoBold", FontSize = 22, HorizontalTextAlignment = TextAlignment.Center };
		lblLeaveCount = new Label { Text = "0", FontFamily = "LatoBold", FontSize = 22, HorizontalTextAlignment = TextAlignment.Center };

		var countsGrid = new Grid
		{
			Margin = new Thickness(24, 16),
			ColumnSpacing = 10,
			ColumnDefinitions =
			{
				new ColumnDefinition(GridLength.Star),
				new ColumnDefinition(GridLength.Star),
				new ColumnDefinition(GridLength.Star)
			},
			Children =
			{
				CreateCountCard(lblPresentCount, "Present", 0, "#DCFCE7", "#14532D", "#22C55E", "#16A34A", "#4ADE80"),
				CreateCountCard(lblAbsentCount, "Absent", 1, "#FEE2E2", "#450A0A", "#EF4444", "#DC2626", "#F87171"),
				CreateCountCard(lblLeaveCount, "Leave", 2, "#FEF3C7", "#451A03", "#F59E0B", "#D97706", "#FBBF24")
			}
		};

		var confirmDivider = new BoxView { HeightRequest = 1, Margin = new Thickness(24, 0, 24, 0) };
		SetThemeColor(confirmDivider, BoxView.ColorProperty, "#E2E8F0", "#334155");

		var cancelButton = new Button
		{
			Text = "Cancel",
			CornerRadius = 12,
			HeightRequest = 48,
			FontSize = 15,
			FontAttributes = FontAttributes.Bold
		};
		SetThemeColor(cancelButton, VisualElement.BackgroundColorProperty, "#F1F5F9", "#0F172A");
		SetThemeColor(cancelButton, Button.TextColorProperty, "#1E293B", "#F1F5F9");
		cancelButton.Clicked += OnConfirmDismiss;

		var confirmButton = new Button
		{
			Text = "Confirm",
			BackgroundColor = AccentColor,
			TextColor = Colors.White,
			CornerRadius = 12,
			HeightRequest = 48,
			FontSize = 15,
			FontAttributes = FontAttributes.Bold
		};
		Grid.SetColumn(confirmButton, 1);
		confirmButton.Clicked += OnConfirmSaveAttendance;

		var confirmButtons = new Grid
		{
			Padding = new Thickness(24, 16, 24, 24),
			ColumnSpacing = 12,
			ColumnDefinitions = { new ColumnDefinition(GridLength.Star), new ColumnDefinition(GridLength.Star) },
			Children = { cancelButton, confirmButton }
		};

		var confirmCard = new Border
		{
			StrokeShape = new RoundRectangle { CornerRadius = new CornerRadius(20, 20, 20, 20) },
			Padding = 0,
			WidthRequest = 300,
			HorizontalOptions = LayoutOptions.Center,
			VerticalOptions = LayoutOptions.Center,
			Content = new VerticalStackLayout
			{
				Spacing = 0,
				Children =
				{
					confirmIcon,
					new VerticalStackLayout
					{
						Padding = new Thickness(24, 16, 24, 4),
						Spacing = 6,
						Children = { confirmTitle, lblConfirmDate }
					},
					countsGrid,
					confirmDivider,
					confirmButtons
				}
			}
		};
		SetThemeColor(confirmCard, VisualElement.BackgroundColorProperty, "#FFFFFF", "#1E293B");
		SetThemeStroke(confirmCard, "#E2E8F0", "#334155");

		confirmOverlay = new Grid
		{
			IsVisible = false,
			BackgroundColor = OverlayColor,
			ZIndex = 9997,
			Children = { confirmCard }
		};
		var confirmTap = new TapGestureRecognizer();
		confirmTap.Tapped += OnConfirmDismiss;
		confirmOverlay.GestureRecognizers.Add(confirmTap);

		// Message overlay
		lblMessageTitle = new Label
		{
			Text = "Status",
			FontSize = 20,
			FontFamily = "LatoBold",
			HorizontalTextAlignment = TextAlignment.Center
		};
		SetThemeColor(lblMessageTitle, Label.TextColorProperty, "#1E293B", "#F1F5F9");

		lblMessageText = new Label { Text = "", FontSize = 14, HorizontalTextAlignment = TextAlignment.Center };
		SetThemeColor(lblMessageText, Label.TextColorProperty, "#94A3B8", "#64748B");

		var messageDivider = new BoxView { HeightRequest = 1, Margin = new Thickness(24, 16) };
		SetThemeColor(messageDivider, BoxView.ColorProperty, "#E2E8F0", "#334155");

		var okButton = new Button
		{
			Text = "OK",
			BackgroundColor = AccentColor,
			TextColor = Colors.White,
			CornerRadius = 12,
			HeightRequest = 48,
			FontSize = 15,
			FontAttributes = FontAttributes.Bold
		};
		okButton.Clicked += OnMessageOverlayDismiss;

		var messageCard = new Border
		{
			StrokeShape = new RoundRectangle { CornerRadius = new CornerRadius(20, 20, 20, 20) },
			Padding = 0,
			WidthRequest = 300,
			HorizontalOptions = LayoutOptions.Center,
			VerticalOptions = LayoutOptions.Center,
			Content = new VerticalStackLayout
			{
				Spacing = 0,
				Children =
				{
					new VerticalStackLayout
					{
						Padding = new Thickness(24, 20, 24, 4),
						Spacing = 6,
						Children = { lblMessageTitle, lblMessageText }
					},
					messageDivider,
					new Grid
					{
						Padding = new Thickness(24, 0, 24, 24),
						Children = { okButton }
					}
				}
			}
		};
		SetThemeColor(messageCard, VisualElement.BackgroundColorProperty, "#FFFFFF", "#1E293B");
		SetThemeStroke(messageCard, "#E2E8F0", "#334155");

		messageOverlay = new Grid
		{
			IsVisible = false,
			BackgroundColor = OverlayColor,
			ZIndex = 9997,
			Children = { messageCard }
		};
		var messageTap = new TapGestureRecognizer();
		messageTap.Tapped += OnMessageOverlayDismiss;
		messageOverlay.GestureRecognizers.Add(messageTap);

		// Loading overlay
		LoaderOverlay = new Grid
		{
			IsVisible = false,
			BackgroundColor = OverlayColor,
			ZIndex = 9999,
			Children =
			{
				new VerticalStackLayout
				{
					HorizontalOptions = LayoutOptions.Center,
					VerticalOptions = LayoutOptions.Center,
					Spacing = 15,
					Children =
					{
						new ActivityIndicator
						{
							IsRunning = true,
							WidthRequest = 50,
							HeightRequest = 50,
							Color = Colors.White
						},
						new Label
						{
							Text = "Loading ...",
							TextColor = Colors.White,
							FontSize = 14,
							HorizontalTextAlignment = TextAlignment.Center
						}
					}
				}
			}
		};

		Content = new Grid
		{
			Children = { MainContent, confirmOverlay, messageOverlay, LoaderOverlay }
		};
	}

	/// <summary>
	/// Also recolors the passed label as a side effect, so the caller keeps a live reference for
	/// updating counts.
	/// </summary>
	private static Border CreateCountCard(Label countLabel, string caption, int column,
		string backgroundLight, string backgroundDark, string stroke, string textLight, string textDark)
	{
		SetThemeColor(countLabel, Label.TextColorProperty, textLight, textDark);

		var captionLabel = new Label { Text = caption, FontSize = 11, HorizontalTextAlignment = TextAlignment.Center };
		SetThemeColor(captionLabel, Label.TextColorProperty, textLight, textDark);

		var card = new Border
		{
			StrokeThickness = 1,
			Padding = new Thickness(10, 12),
			StrokeShape = new RoundRectangle { CornerRadius = 12 },
			Content = new VerticalStackLayout
			{
				Spacing = 4,
				HorizontalOptions = LayoutOptions.Center,
				Children = { countLabel, captionLabel }
			}
		};
		Grid.SetColumn(card, column);
		SetThemeColor(card, VisualElement.BackgroundColorProperty, backgroundLight, backgroundDark);
		// Same stroke in both themes, so only the fill changes in dark mode.
		SetThemeStroke(card, stroke, stroke);
		return card;
	}

	private static void SetThemeColor(BindableObject target, BindableProperty property, string light, string dark) =>
		target.SetAppThemeColor(property, Color.FromArgb(light), Color.FromArgb(dark));

	private static void SetThemeStroke(Border border, string light, string dark) =>
		border.SetAppTheme<Brush>(Border.StrokeProperty,
			new SolidColorBrush(Color.FromArgb(light)),
			new SolidColorBrush(Color.FromArgb(dark)));
}
