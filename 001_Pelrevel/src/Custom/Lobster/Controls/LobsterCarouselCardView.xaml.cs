/*
 * Builds a carousel card in code as a framed three-row grid: line details on top, allowances with
 * a data donut or an out-of-use message in the middle, and credit with a top-up button at the
 * bottom. Reverse-side views are also added to rows 0 and 1, starting hidden. Bindings against the
 * BindingContext supply the text, visibility and donut progress. Static helpers position children,
 * build bound allowance text and translate keys, and resources are looked up on the card first,
 * then the application.
 */
using System;
using Pelrevel.Controls;
using Pelrevel.Converters;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelrevel.Custom.Lobster.Controls
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class LobsterCarouselCardView : CarouselItemView
	{
		// Named parts of the card, assigned in InitializeComponent below (there is no XAML).
		private Grid CardGridView;
		private Grid TopSection;
		private AbsoluteLayout ViewMoreIcon;
		private AbsoluteLayout MiddleSection;
		private LobsterDataDonut DataDonut;
		private CustomButton ServiceOutOfUseButton;
		private Grid BottomSection;
		private Label RemainingCreditLabel;
		private Label ExVatLabel;
		private CustomButton TopUpButton;
		private AbsoluteLayout ReverseTopView;
		private Image ExitIcon;
		private CardViewOptions ReverseMiddleView;

		public LobsterCarouselCardView()
		{
            // Must run after InitializeComponent, which creates DataDonut; these values replace
            // the colours set there.
            string colourString = "#E0DEDE";
            InitializeComponent();
            DataDonut.HexFillColour = "#E84D74";
            DataDonut.HexPaintColour = colourString;

        }

		private void InitializeComponent()
		{
			var invertBooleanConverter = new InvertBooleanConverter();
			Resources = new ResourceDictionary();
			Resources.Add("InvertBooleanConverter", invertBooleanConverter);

			var cardFrame = new Frame
			{
				Padding = new Thickness(1.25),
				BackgroundColor = Color.FromHex("#E1F0F9"),
				CornerRadius = 7.5f,
				HasShadow = false,
				OutlineColor = Color.FromHex("#E1F0F9")
			};

			CardGridView = new Grid
			{
				BackgroundColor = Color.White,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				RowSpacing = 0,
				VerticalOptions = LayoutOptions.FillAndExpand
			};
			CardGridView.RowDefinitions.Add(new RowDefinition { Height = new GridLength(30, GridUnitType.Star) });
			CardGridView.RowDefinitions.Add(new RowDefinition { Height = new GridLength(50, GridUnitType.Star) });
			CardGridView.RowDefinitions.Add(new RowDefinition { Height = new GridLength(20, GridUnitType.Star) });

			// Top section: line details
			TopSection = new Grid
			{
				Padding = new Thickness(17.5, 0, 17.5, 0),
				BackgroundColor = Color.FromHex("#F7F7F7"),
				HorizontalOptions = LayoutOptions.FillAndExpand
			};
			Grid.SetRow(TopSection, 0);
			TopSection.RowDefinitions.Add(new RowDefinition { Height = new GridLength(35, GridUnitType.Star) });
			TopSection.RowDefinitions.Add(new RowDefinition { Height = new GridLength(65, GridUnitType.Star) });
			TopSection.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(80, GridUnitType.Star) });
			TopSection.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(20, GridUnitType.Star) });

			ViewMoreIcon = new AbsoluteLayout();
			Grid.SetRow(ViewMoreIcon, 0);
			Grid.SetColumn(ViewMoreIcon, 1);
			var toggleCardImage = new Image
			{
				Aspect = Aspect.AspectFit,
				HeightRequest = 15,
				Source = ImageSource.FromFile("LobsterToggleCard.PNG"),
				WidthRequest = 35
			};
			PlaceProportionally(toggleCardImage, 1, 0.5);
			ViewMoreIcon.Children.Add(toggleCardImage);
			TopSection.Children.Add(ViewMoreIcon);

			var lineDetailsStack = new StackLayout();
			Grid.SetRow(lineDetailsStack, 1);
			Grid.SetColumn(lineDetailsStack, 0);
			Grid.SetColumnSpan(lineDetailsStack, 2);

			var accessNoLabel = new Label
			{
				FontFamily = GetResource<string>("BoldFont"),
				FontSize = App.LargeFontSize,
				TextColor = Color.Black
			};
			accessNoLabel.SetBinding(Label.TextProperty, "AccessNo");
			lineDetailsStack.Children.Add(accessNoLabel);

			var serviceNameLabel = new Label
			{
				Margin = new Thickness(0, -5, 0, 0),
				FontSize = App.MediumFontSize,
				LineBreakMode = LineBreakMode.TailTruncation,
				TextColor = Color.Black
			};
			serviceNameLabel.SetBinding(Label.TextProperty, "ServiceName");
			lineDetailsStack.Children.Add(serviceNameLabel);

			var chargeStack = new StackLayout
			{
				Margin = new Thickness(0, -10, 0, 0),
				Orientation = StackOrientation.Horizontal
			};
			var monthlyChargeLabel = new Label
			{
				FontSize = App.MediumFontSize,
				TextColor = Color.Black
			};
			monthlyChargeLabel.SetBinding(Label.TextProperty, "MonthlyCharge");
			chargeStack.Children.Add(monthlyChargeLabel);

			var boostRenewsLabel = new Label
			{
				FontSize = App.MediumFontSize,
				TextColor = Color.FromHex("#E84D74")
			};
			boostRenewsLabel.SetBinding(VisualElement.IsVisibleProperty, "BoostActive");
			boostRenewsLabel.SetBinding(Label.TextProperty, "RenewsDate");
			chargeStack.Children.Add(boostRenewsLabel);
			lineDetailsStack.Children.Add(chargeStack);
			TopSection.Children.Add(lineDetailsStack);
			CardGridView.Children.Add(TopSection);

			// Middle section: allowances and data usage
			MiddleSection = new AbsoluteLayout
			{
				BackgroundColor = Color.White
			};
			Grid.SetRow(MiddleSection, 1);

			var roamingBoostGrid = new Grid
			{
				Margin = new Thickness(0, -5, 0, 0),
				RowSpacing = 1,
				WidthRequest = 100
			};
			PlaceProportionally(roamingBoostGrid, 0.02, 0.02);
			roamingBoostGrid.SetBinding(VisualElement.IsVisibleProperty, "RoamingBoostVisible");
			var roamingBoostImage = CreateBoostImage(LayoutOptions.Center);
			Grid.SetRow(roamingBoostImage, 0);
			roamingBoostGrid.Children.Add(roamingBoostImage);
			var roamingBoostAllowanceLabel = new Label
			{
				FontFamily = GetResource<string>("BoldFont"),
				FontSize = App.ExtraLittleFontSize,
				HeightRequest = 5,
				HorizontalOptions = LayoutOptions.CenterAndExpand,
				TextColor = Color.Black,
				FormattedText = CreateAllowanceText("RoamingBoostRemainText", "RoamingBoostInitialText")
			};
			Grid.SetRow(roamingBoostAllowanceLabel, 1);
			roamingBoostGrid.Children.Add(roamingBoostAllowanceLabel);
			var roamingBoostTitleLabel = new Label
			{
				FontSize = App.LittleFontSize,
				HorizontalOptions = LayoutOptions.Start,
				Text = Translate("LBRoamingBoost"),
				TextColor = Color.Black,
				VerticalOptions = LayoutOptions.Start
			};
			Grid.SetRow(roamingBoostTitleLabel, 2);
			roamingBoostGrid.Children.Add(roamingBoostTitleLabel);
			MiddleSection.Children.Add(roamingBoostGrid);

			var boostPendingGrid = new Grid
			{
				Margin = new Thickness(0, -5, 0, 0),
				RowSpacing = 1,
				WidthRequest = 100
			};
			PlaceProportionally(boostPendingGrid, 0.975, 0.02);
			boostPendingGrid.SetBinding(VisualElement.IsVisibleProperty, "BoostPending");
			var boostPendingImage = CreateBoostImage(LayoutOptions.CenterAndExpand);
			Grid.SetRow(boostPendingImage, 0);
			boostPendingGrid.Children.Add(boostPendingImage);
			var boostPendingLabel = new Label
			{
				FontFamily = GetResource<string>("BoldFont"),
				FontSize = App.LittleFontSize,
				HorizontalOptions = LayoutOptions.CenterAndExpand,
				IsVisible = true,
				TextColor = Color.Black
			};
			Grid.SetRow(boostPendingLabel, 1);
			boostPendingLabel.SetBinding(Label.TextProperty, "BoostPendingText");
			boostPendingGrid.Children.Add(boostPendingLabel);
			MiddleSection.Children.Add(boostPendingGrid);

			var ukRoamingGrid = new Grid
			{
				RowSpacing = 2,
				WidthRequest = 100
			};
			PlaceProportionally(ukRoamingGrid, 0.02, 0.975);
			ukRoamingGrid.SetBinding(VisualElement.IsVisibleProperty, "UKEEARoamingVisible");
			var ukRoamingImage = CreateBoostImage(LayoutOptions.Center);
			Grid.SetRow(ukRoamingImage, 0);
			ukRoamingGrid.Children.Add(ukRoamingImage);
			var ukRoamingTitleLabel = new Label
			{
				FontFamily = GetResource<string>("BoldFont"),
				FontSize = App.LittleFontSize,
				HorizontalOptions = LayoutOptions.CenterAndExpand,
				Text = Translate("LBUkRoaming"),
				TextColor = Color.Black
			};
			Grid.SetRow(ukRoamingTitleLabel, 2);
			ukRoamingGrid.Children.Add(ukRoamingTitleLabel);
			var ukRoamingAllowanceLabel = new Label
			{
				FontSize = App.ExtraLittleFontSize,
				HorizontalOptions = LayoutOptions.CenterAndExpand,
				TextColor = Color.Black,
				VerticalOptions = LayoutOptions.StartAndExpand,
				FormattedText = CreateAllowanceText("UKRoamingRemainText", "UKRoamingInitalText")
			};
			Grid.SetRow(ukRoamingAllowanceLabel, 1);
			ukRoamingGrid.Children.Add(ukRoamingAllowanceLabel);
			MiddleSection.Children.Add(ukRoamingGrid);

			var eeaRoamingGrid = new Grid
			{
				RowSpacing = 2,
				WidthRequest = 100
			};
			PlaceProportionally(eeaRoamingGrid, 0.975, 0.975);
			eeaRoamingGrid.SetBinding(VisualElement.IsVisibleProperty, "UKEEARoamingVisible");
			var eeaRoamingImage = CreateBoostImage(LayoutOptions.Center);
			Grid.SetRow(eeaRoamingImage, 0);
			eeaRoamingGrid.Children.Add(eeaRoamingImage);
			var eeaRoamingTitleLabel = new Label
			{
				FontFamily = GetResource<string>("BoldFont"),
				FontSize = App.LittleFontSize,
				HorizontalOptions = LayoutOptions.Center,
				Text = Translate("LBEeaRoaming"),
				TextColor = Color.Black
			};
			Grid.SetRow(eeaRoamingTitleLabel, 2);
			eeaRoamingGrid.Children.Add(eeaRoamingTitleLabel);
			var eeaRoamingAllowanceLabel = new Label
			{
				FontSize = App.ExtraLittleFontSize,
				HorizontalOptions = LayoutOptions.CenterAndExpand,
				TextColor = Color.Black,
				VerticalOptions = LayoutOptions.StartAndExpand,
				FormattedText = CreateAllowanceText("EEARoamingRemainText", "EEARoamingInitalText")
			};
			Grid.SetRow(eeaRoamingAllowanceLabel, 1);
			eeaRoamingGrid.Children.Add(eeaRoamingAllowanceLabel);
			MiddleSection.Children.Add(eeaRoamingGrid);

			DataDonut = new LobsterDataDonut
			{
				Margin = new Thickness(100),
				BackgroundColor = Color.Transparent
			};
			PlaceProportionally(DataDonut, 0.5, 0.5);
			DataDonut.HexFillColour = "#E84D74";
			DataDonut.HexPaintColour = "#E0DEDF";
			DataDonut.SetBinding(VisualElement.IsVisibleProperty, new Binding("ServiceOutOfUse", converter: invertBooleanConverter));
			DataDonut.SetBinding(LobsterDataDonut.ProgressProperty, "DataUsage");
			MiddleSection.Children.Add(DataDonut);

			var dataUsageStack = new StackLayout();
			PlaceProportionally(dataUsageStack, 0.5, 0.5);
			dataUsageStack.SetBinding(VisualElement.IsVisibleProperty, new Binding("ServiceOutOfUse", converter: invertBooleanConverter));

			var usedLabel = new Label
			{
				Margin = new Thickness(0, 0, 0, -7.5),
				FontFamily = GetResource<string>("BoldFont"),
				FontSize = App.SmallFontSize,
				HorizontalOptions = LayoutOptions.CenterAndExpand,
				HorizontalTextAlignment = TextAlignment.Center,
				Text = Translate("LBUsed"),
				TextColor = Color.Black
			};
			usedLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("BoostActive", converter: invertBooleanConverter));
			dataUsageStack.Children.Add(usedLabel);

			var boostActivatedStack = new StackLayout
			{
				Margin = new Thickness(0, 0, 0, -7.5),
				HorizontalOptions = LayoutOptions.CenterAndExpand,
				Orientation = StackOrientation.Horizontal,
				Spacing = 2.5
			};
			boostActivatedStack.SetBinding(VisualElement.IsVisibleProperty, "BoostActive");
			boostActivatedStack.Children.Add(new Image
			{
				Aspect = Aspect.AspectFit,
				HeightRequest = 15,
				Source = ImageSource.FromFile("LobsterBoost.png"),
				WidthRequest = 20
			});
			boostActivatedStack.Children.Add(new Label
			{
				FontSize = App.SmallFontSize,
				Text = Translate("LBActivated"),
				TextColor = Color.Black
			});
			dataUsageStack.Children.Add(boostActivatedStack);

			var dataValuesStack = new StackLayout
			{
				HorizontalOptions = LayoutOptions.CenterAndExpand,
				Orientation = StackOrientation.Horizontal,
				Spacing = 0
			};
			var remainingDataLabel = new Label
			{
				FontFamily = GetResource<string>("BoldFont"),
				FontSize = App.LargeFontSize,
				TextColor = Color.Black,
				VerticalOptions = LayoutOptions.EndAndExpand,
				VerticalTextAlignment = TextAlignment.End
			};
			remainingDataLabel.SetBinding(Label.TextProperty, "RemainingDataValue");
			dataValuesStack.Children.Add(remainingDataLabel);
			var initialDataLabel = new Label
			{
				FontSize = App.LargeFontSize,
				TextColor = Color.Black,
				VerticalOptions = LayoutOptions.EndAndExpand,
				VerticalTextAlignment = TextAlignment.End
			};
			initialDataLabel.SetBinding(Label.TextProperty, "InitialDataValue");
			dataValuesStack.Children.Add(initialDataLabel);
			dataUsageStack.Children.Add(dataValuesStack);

			var renewsLabel = new Label
			{
				Margin = new Thickness(0, -7.5, 0, 0),
				FontSize = App.SmallFontSize,
				HorizontalOptions = LayoutOptions.CenterAndExpand,
				HorizontalTextAlignment = TextAlignment.Center,
				TextColor = Color.Black
			};
			renewsLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("BoostActive", converter: invertBooleanConverter));
			renewsLabel.SetBinding(Label.TextProperty, "RenewsDate");
			dataUsageStack.Children.Add(renewsLabel);
			MiddleSection.Children.Add(dataUsageStack);

			var outOfUseStack = new StackLayout
			{
				Padding = new Thickness(25, 0, 25, 0)
			};
			PlaceProportionally(outOfUseStack, 0.5, 0.5);
			outOfUseStack.SetBinding(VisualElement.IsVisibleProperty, "ServiceOutOfUse");

			var outOfUseHeaderLabel = new Label
			{
				FontSize = App.MediumFontSize,
				HorizontalOptions = LayoutOptions.CenterAndExpand,
				HorizontalTextAlignment = TextAlignment.Center,
				TextColor = Color.FromHex("#E00F25")
			};
			outOfUseHeaderLabel.SetBinding(Label.TextProperty, "OutOfUseHeader");
			outOfUseStack.Children.Add(outOfUseHeaderLabel);

			var outOfUseDescriptionLabel = new Label
			{
				FontSize = App.MediumFontSize,
				HorizontalOptions = LayoutOptions.CenterAndExpand,
				HorizontalTextAlignment = TextAlignment.Center,
				TextColor = Color.Black
			};
			outOfUseDescriptionLabel.SetBinding(Label.TextProperty, "OutOfUseDescription");
			outOfUseStack.Children.Add(outOfUseDescriptionLabel);

			ServiceOutOfUseButton = new CustomButton
			{
				Margin = new Thickness(10, 20, 10, 0),
				FontSize = App.MediumFontSize,
				Style = GetResource<Style>("LobsterButtonStyle"),
				VerticalOptions = LayoutOptions.Center
			};
			ServiceOutOfUseButton.SetBinding(Button.TextProperty, "OutOfUseButton");
			outOfUseStack.Children.Add(ServiceOutOfUseButton);
			MiddleSection.Children.Add(outOfUseStack);
			CardGridView.Children.Add(MiddleSection);

			// Bottom section: credit and top up
			BottomSection = new Grid
			{
				Padding = new Thickness(17.5, 0, 17.5, 0),
				BackgroundColor = Color.White,
				HorizontalOptions = LayoutOptions.FillAndExpand
			};
			Grid.SetRow(BottomSection, 2);
			BottomSection.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(65, GridUnitType.Star) });
			BottomSection.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(35, GridUnitType.Star) });

			var divider = new LobsterDottedLineDivider
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand
			};
			Grid.SetRow(divider, 0);
			Grid.SetColumn(divider, 0);
			Grid.SetColumnSpan(divider, 2);
			BottomSection.Children.Add(divider);

			var creditStack = new StackLayout
			{
				HorizontalOptions = LayoutOptions.StartAndExpand,
				VerticalOptions = LayoutOptions.Center
			};
			Grid.SetRow(creditStack, 0);
			Grid.SetColumn(creditStack, 0);
			creditStack.Children.Add(new Label
			{
				Margin = new Thickness(0, 0, 0, -5),
				FontSize = App.MediumFontSize,
				Text = Translate("LBAvailableCredit"),
				TextColor = Color.Black,
				VerticalTextAlignment = TextAlignment.End
			});

			var creditValueStack = new StackLayout
			{
				Margin = new Thickness(0, 0, 0, 7.5),
				Orientation = StackOrientation.Horizontal,
				Spacing = 4.5
			};
			RemainingCreditLabel = new Label
			{
				FontFamily = GetResource<string>("BoldFont"),
				FontSize = App.LargeFontSize,
				TextColor = Color.Black,
				VerticalOptions = LayoutOptions.End,
				VerticalTextAlignment = TextAlignment.End
			};
			RemainingCreditLabel.SetBinding(Label.TextProperty, "RemainingCreditValue");
			creditValueStack.Children.Add(RemainingCreditLabel);
			ExVatLabel = new Label
			{
				FontFamily = GetResource<string>("ThinFont"),
				FontSize = App.ExtraSmallFontSize,
				Text = Translate("LBVat"),
				TextColor = Color.Black,
				VerticalOptions = LayoutOptions.End,
				VerticalTextAlignment = TextAlignment.End
			};
			creditValueStack.Children.Add(ExVatLabel);
			creditStack.Children.Add(creditValueStack);
			BottomSection.Children.Add(creditStack);

			TopUpButton = new CustomButton
			{
				Margin = new Thickness(0, 27.5, 0, 27.5),
				FontSize = App.MediumFontSize,
				Style = GetResource<Style>("LobsterButtonStyle"),
				Text = Translate("LBTopUp"),
				VerticalOptions = LayoutOptions.Center
			};
			Grid.SetRow(TopUpButton, 0);
			Grid.SetColumn(TopUpButton, 1);
			TopUpButton.SetBinding(VisualElement.IsEnabledProperty, "TopUpButtonActive");
			BottomSection.Children.Add(TopUpButton);
			CardGridView.Children.Add(BottomSection);

			// Reverse side of the card
			ReverseTopView = new AbsoluteLayout
			{
				Padding = new Thickness(17.5, 0, 17.5, 0),
				IsVisible = false
			};
			Grid.SetRow(ReverseTopView, 0);
			ExitIcon = new Image
			{
				Aspect = Aspect.AspectFit,
				BackgroundColor = Color.Transparent,
				HeightRequest = 27.5,
				HorizontalOptions = LayoutOptions.EndAndExpand,
				Source = ImageSource.FromFile("LobsterExitMenu.PNG"),
				WidthRequest = 27.5
			};
			PlaceProportionally(ExitIcon, 1, 0.5);
			ReverseTopView.Children.Add(ExitIcon);
			CardGridView.Children.Add(ReverseTopView);

			ReverseMiddleView = new CardViewOptions
			{
				Margin = new Thickness(15, 0, 15, 0),
				IsVisible = false
			};
			Grid.SetRow(ReverseMiddleView, 1);
			ReverseMiddleView.SetBinding(CardViewOptions.ItemsSourceProperty, "ReverseCardList");
			CardGridView.Children.Add(ReverseMiddleView);

			cardFrame.Content = CardGridView;
			Content = cardFrame;
		}

		private static void PlaceProportionally(View view, double x, double y)
		{
			// Position is a fraction of the layout and size stays automatic, e.g. (1, 0.5) pins
			// the view to the right edge, vertically centred.
			AbsoluteLayout.SetLayoutBounds(view, new Rectangle(x, y, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
			AbsoluteLayout.SetLayoutFlags(view, AbsoluteLayoutFlags.PositionProportional);
		}

		private static Image CreateBoostImage(LayoutOptions horizontalOptions)
		{
			return new Image
			{
				Aspect = Aspect.AspectFit,
				HeightRequest = 15,
				HorizontalOptions = horizontalOptions,
				Source = ImageSource.FromFile("LobsterBoost.png"),
				WidthRequest = 20
			};
		}

		private static FormattedString CreateAllowanceText(string remainPath, string initialPath)
		{
			var remainSpan = new Span();
			remainSpan.SetBinding(Span.TextProperty, remainPath);
			var initialSpan = new Span();
			// Renders as "remain/initial", e.g. remain "2GB" and initial "5GB" display "2GB/5GB".
			initialSpan.SetBinding(Span.TextProperty, new Binding(initialPath, stringFormat: "/{0}"));
			var formattedString = new FormattedString();
			formattedString.Spans.Add(remainSpan);
			formattedString.Spans.Add(initialSpan);
			return formattedString;
		}

		private static string Translate(string key)
		{
			return (string)((IMarkupExtension)new ResourceTranslator { Text = key }).ProvideValue(null);
		}

		private T GetResource<T>(string key)
		{
			// Falls back to application resources, then default(T), which is null for strings and
			// styles; a wrongly typed entry makes the cast throw.
			object value;
			if (Resources != null && Resources.TryGetValue(key, out value))
				return (T)value;
			if (Application.Current != null && Application.Current.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
				return (T)value;
			return default(T);
		}
	}
}
