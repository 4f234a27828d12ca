/*
 * Builds the balance page's view tree in code. It creates an AbsoluteLayout whose layers, in child
 * order, are a column of tappable rows and lists, a dimming overlay, two pop-ups and a busy
 * spinner. Each row comes from the same static helpers: a faint framed background under a
 * three-column grid whose tap runs a command bound by path. Text, visibility, items and commands
 * all bind by name to the page's BindingContext, so that object must expose these paths.
 */
using Pelrevel;
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;
using Pelrevel.Behaviors;
using Pelrevel.Controls;
using Pelrevel.Converters;
using Pelrevel.Views.ContentViews;

namespace Pelrevel.Views
{
    public partial class BalanceviewPage : CustomContentPage
    {
		/// <summary>
		/// Set only at the end of InitializeComponent, so it is null until that method runs.
		/// </summary>
		private Image ChangeSPandLimitsArrowImage;
		private Image ViewTopupArrowImage;
		private SpendControlPopupView SpendControlPopupViewContainer;

		/// <summary>
		/// Initializes the component.
		/// </summary>
		private void InitializeComponent()
		{
			var inverseBooleanConverter = new InverseBooleanConverter();
			var resources = new ResourceDictionary();
			resources.Add("InverseBooleanConverter", inverseBooleanConverter);

			AutomationId = "BalanceView";
			SetValue(Page.BackgroundImageProperty, "appBg.png");

			var rootLayout = new AbsoluteLayout
			{
				Resources = resources,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand
			};

			var pageStack = new StackLayout
			{
				BackgroundColor = Color.Transparent,
				Spacing = 10
			};
			AbsoluteLayout.SetLayoutBounds(pageStack, new Rectangle(0, 0, 1, 1));
			AbsoluteLayout.SetLayoutFlags(pageStack, AbsoluteLayoutFlags.All);

			var contentStack = new StackLayout
			{
				Margin = new Thickness(10, 0, 10, 0),
				Spacing = 10
			};
			contentStack.Children.Add(new BalanceDetailsHeaderSection());

			// Booster button
			var boosterRow = new Grid
			{
				AutomationId = "BalanceDetailsAddBoosterButton",
				HeightRequest = 45
			};
			boosterRow.SetBinding(VisualElement.IsVisibleProperty, new Binding("BoosterBtnVisibility"));
			boosterRow.Children.Add(CreateRowBackground());
			var boosterGrid = CreateRowGrid("BoosterCommand");
			boosterGrid.Children.Add(CreateRowIcon("boost.png"));
			var boosterLabel = CreateRowLabel();
			boosterLabel.SetBinding(Label.TextProperty, new Binding("BoosterBtnText"));
			boosterGrid.Children.Add(boosterLabel);
			boosterGrid.Children.Add(CreateRowArrow(new Image { Rotation = 90, Source = "uparrow.png" }));
			boosterRow.Children.Add(boosterGrid);
			contentStack.Children.Add(boosterRow);

			// Spend limits header and list
			var spendControlStack = new StackLayout
			{
				AutomationId = "BalanceDetailsAddBoosterButton",
				Spacing = 0
			};
			spendControlStack.SetBinding(VisualElement.IsVisibleProperty, new Binding("SpendControlViewVisibility"));
			var spendLimitRow = new Grid();
			spendLimitRow.Children.Add(CreateRowBackground());
			var spendLimitGrid = CreateRowGrid("ChangeSpandLimitClickCommand");
			spendLimitGrid.HeightRequest = 45;
			spendLimitGrid.Children.Add(CreateRowIcon("changelimit.png"));
			var spendLimitLabel = CreateRowLabel();
			spendLimitLabel.Text = TranslateText("ChangeSpendLimits");
			spendLimitGrid.Children.Add(spendLimitLabel);
			var spendLimitArrow = CreateToggleArrow("IsSpendLimit");
			spendLimitGrid.Children.Add(CreateRowArrow(spendLimitArrow));
			spendLimitRow.Children.Add(spendLimitGrid);
			spendControlStack.Children.Add(spendLimitRow);

			var spendControlList = new TemplateListView
			{
				BackgroundColor = Color.Transparent,
				HasUnevenRows = false,
				IsGroupingEnabled = false,
				RowHeight = 80,
				SeparatorColor = GetStaticResource<Color>("Dark"),
				VerticalOptions = LayoutOptions.FillAndExpand
			};
			spendControlList.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsSpendLimit"));
			spendControlList.SetBinding(ItemsView<Cell>.ItemsSourceProperty, new Binding("SpendControls"));
			spendControlList.ItemTemplate = CreateSpendControlTemplate();
			spendControlStack.Children.Add(spendControlList);
			contentStack.Children.Add(spendControlStack);

			// Transfer balance button
			var transferRow = new Grid
			{
				AutomationId = "BalanceDetailsTrabsferBalanceButton",
				HeightRequest = 45
			};
			transferRow.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsBalancetransfer"));
			transferRow.Children.Add(CreateRowBackground());
			var transferGrid = CreateRowGrid("TransferBalanceCommand");
			transferGrid.Children.Add(CreateRowIcon("transferbalance.png"));
			var transferLabel = CreateRowLabel();
			transferLabel.Text = TranslateText("TransferBalance");
			transferGrid.Children.Add(transferLabel);
			transferGrid.Children.Add(CreateRowArrow(new Image { Rotation = 90, Source = "uparrow.png" }));
			transferRow.Children.Add(transferGrid);
			contentStack.Children.Add(transferRow);

			// Usage button
			var usageRow = new Grid
			{
				AutomationId = "BalanceDetailsUsageButton",
				HeightRequest = 45
			};
			usageRow.SetBinding(VisualElement.IsVisibleProperty, new Binding("UsageBtnVisibility"));
			usageRow.Children.Add(CreateRowBackground());
			var usageGrid = CreateRowGrid("UsageCommand");
			usageGrid.Children.Add(CreateRowIcon("viewusage.png"));
			var usageLabel = CreateRowLabel();
			usageLabel.Text = TranslateText("ViewUsage");
			usageGrid.Children.Add(usageLabel);
			usageGrid.Children.Add(CreateRowArrow(new Image { Rotation = 90, Source = "uparrow.png" }));
			usageRow.Children.Add(usageGrid);
			contentStack.Children.Add(usageRow);

			// Top-ups header and list
			var topUpsStack = new StackLayout
			{
				AutomationId = "BalanceDetailsAddBoosterButton",
				Spacing = 0
			};
			topUpsStack.SetBinding(VisualElement.IsVisibleProperty, new Binding("BoosterBtnVisibility"));
			var topUpsContainer = new StackLayout();
			var topUpsRow = new Grid();
			topUpsRow.Children.Add(CreateRowBackground());
			var topUpsGrid = CreateRowGrid("ViewTopupHeaderClickCommand");
			topUpsGrid.HeightRequest = 45;
			topUpsGrid.Children.Add(CreateRowIcon("viewtopups.png"));
			var topUpsLabel = CreateRowLabel();
			topUpsLabel.SetBinding(Label.TextProperty, new Binding("TopUpsHeaderText"));
			topUpsGrid.Children.Add(topUpsLabel);
			var topUpsArrow = CreateToggleArrow("IsTopUpsVisible");
			topUpsGrid.Children.Add(CreateRowArrow(topUpsArrow));
			topUpsRow.Children.Add(topUpsGrid);
			topUpsContainer.Children.Add(topUpsRow);

			var topUpsList = new TemplateListView
			{
				BackgroundColor = GetStaticResource<Color>("Light"),
				HasUnevenRows = true,
				IsGroupingEnabled = false,
				Opacity = 1.0,
				SeparatorColor = GetStaticResource<Color>("SeparatorColour"),
				VerticalOptions = LayoutOptions.Fill
			};
			topUpsList.SetBinding(VisualElement.HeightRequestProperty, new Binding("Height"));
			topUpsList.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsTopUpsVisible"));
			topUpsList.SetBinding(ItemsView<Cell>.ItemsSourceProperty, new Binding("BalanceValidity"));
			topUpsList.ItemTemplate = CreateBalanceTemplate();
			topUpsContainer.Children.Add(topUpsList);
			topUpsStack.Children.Add(topUpsContainer);
			contentStack.Children.Add(topUpsStack);

			pageStack.Children.Add(contentStack);
			rootLayout.Children.Add(pageStack);

			// Dimmed overlay behind pop-ups
			var popupOverlay = new ContentView
			{
				BackgroundColor = GetStaticResource<Color>("Dark")
			};
			AbsoluteLayout.SetLayoutBounds(popupOverlay, new Rectangle(0, 0, 1, 1));
			AbsoluteLayout.SetLayoutFlags(popupOverlay, AbsoluteLayoutFlags.All);
			popupOverlay.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsAnyPopUpVisible"));
			var fadeBehavior = new FadeVisibleBehavior();
			fadeBehavior.SetValue(FadeVisibleBehavior.FromProperty, 0.75);
			fadeBehavior.SetValue(FadeVisibleBehavior.ToProperty, 0.85);
			popupOverlay.Behaviors.Add(fadeBehavior);
			rootLayout.Children.Add(popupOverlay);

			// Spend control pop-up
			var spendControlPopup = new SpendControlPopupView();
			spendControlPopup.SetBinding(SpendControlPopupView.TitleProperty, new Binding("PopUpTitle"));
			spendControlPopup.CloseButtonText = TranslateText("Close");
			spendControlPopup.SetBinding(SpendControlPopupView.CloseCommandProperty, new Binding("RejectCommand"));
			spendControlPopup.ConfirmButtonText = TranslateText("Save");
			spendControlPopup.SetBinding(SpendControlPopupView.ConfirmCommandProperty, new Binding("ConfirmCommand"));
			spendControlPopup.SetBinding(SpendControlPopupView.ConfirmDiscardButtonsVisibilityProperty, new Binding("PopUpIsSetByOperator", converter: inverseBooleanConverter));
			spendControlPopup.SetBinding(SpendControlPopupView.CurrentSpentProperty, new Binding("PopUpCurrentSpent"));
			spendControlPopup.SetBinding(SpendControlPopupView.ExistingLimitProperty, new Binding("PopUpExistingLimit"));
			spendControlPopup.SetBinding(SpendControlPopupView.IsSetByOperatorProperty, new Binding("PopUpIsSetByOperator"));
			spendControlPopup.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsPopupVisible"));
			spendControlPopup.SetBinding(SpendControlPopupView.NewLimitProperty, new Binding("PopUpNewLimit"));
			spendControlPopup.SetBinding(SpendControlPopupView.NewLimitEnteredProperty, new Binding("PopUpNewLimitEntered", BindingMode.TwoWay));
			spendControlPopup.RejectButtonText = TranslateText("Cancel");
			spendControlPopup.SetBinding(SpendControlPopupView.RejectCommandProperty, new Binding("RejectCommand"));
			spendControlPopup.SetBinding(SpendControlPopupView.ResetsOnProperty, new Binding("PopUpResetsOn"));
			rootLayout.Children.Add(spendControlPopup);

			// Remove spend limit confirmation pop-up
			var removeSpendLimitPopup = new PopupView();
			removeSpendLimitPopup.Title = TranslateText("ConfirmChanges");
			removeSpendLimitPopup.ConfirmButtonText = TranslateText("Confirm");
			removeSpendLimitPopup.SetBinding(PopupView.ConfirmCommandProperty, new Binding("ConfirmCommand"));
			removeSpendLimitPopup.ConfirmationMessage = TranslateText("RemoveSpendLimitConfirmationMsg");
			removeSpendLimitPopup.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsRemoveSpendLimitPopUpVisible"));
			removeSpendLimitPopup.SetValue(PopupView.PopupHeightRequestProperty, 180.0);
			removeSpendLimitPopup.RejectButtonText = TranslateText("Discard");
			removeSpendLimitPopup.SetBinding(PopupView.RejectCommandProperty, new Binding("RejectCommand"));
			rootLayout.Children.Add(removeSpendLimitPopup);

			// Busy indicator
			var busyLayout = new StackLayout
			{
				InputTransparent = true
			};
			AbsoluteLayout.SetLayoutBounds(busyLayout, new Rectangle(0, 0, 1, 1));
			AbsoluteLayout.SetLayoutFlags(busyLayout, AbsoluteLayoutFlags.All);
			var busyIndicator = new ActivityIndicator
			{
				HorizontalOptions = LayoutOptions.CenterAndExpand,
				VerticalOptions = LayoutOptions.CenterAndExpand,
				Color = GetStaticResource<Color>("ActivitySpinnerColour")
			};
			busyIndicator.SetBinding(ActivityIndicator.IsRunningProperty, new Binding("IsBusy"));
			busyLayout.Children.Add(busyIndicator);
			rootLayout.Children.Add(busyLayout);

			// Named elements
			INameScope nameScope = NameScope.GetNameScope(this) ?? new NameScope();
			NameScope.SetNameScope(this, nameScope);
			RegisterNamedElement(nameScope, "ChangeSPandLimitsArrowImage", spendLimitArrow);
			RegisterNamedElement(nameScope, "ViewTopupArrowImage", topUpsArrow);
			RegisterNamedElement(nameScope, "SpendControlPopupViewContainer", spendControlPopup);
			ChangeSPandLimitsArrowImage = spendLimitArrow;
			ViewTopupArrowImage = topUpsArrow;
			SpendControlPopupViewContainer = spendControlPopup;

			Content = rootLayout;
		}

		private static void RegisterNamedElement(INameScope nameScope, string name, Element element)
		{
			nameScope.RegisterName(name, element);
			// An existing StyleId is kept; the registered name fills it only when unset.
			if (element.StyleId == null)
			{
				element.StyleId = name;
			}
		}

		private static T GetStaticResource<T>(string key)
		{
			// A missing key or a value of another type makes this throw.
			return (T)Application.Current.Resources[key];
		}

		private static string TranslateText(string key)
		{
			// The key goes in as Text and the value comes from ProvideValue with no service
			// provider, cast to string.
			return (string)((IMarkupExtension)new ResourceTranslator { Text = key }).ProvideValue(null);
		}

		private static Frame CreateRowBackground()
		{
			return new Frame
			{
				Padding = new Thickness(1),
				BackgroundColor = Color.Transparent,
				BorderColor = GetStaticResource<Color>("LightGreyColour"),
				CornerRadius = 0f,
				Opacity = 0.12,
				Content = new BoxView
				{
					BackgroundColor = GetStaticResource<Color>("Dark"),
					HeightRequest = 45,
					HorizontalOptions = LayoutOptions.FillAndExpand,
					Opacity = 0.12,
					VerticalOptions = LayoutOptions.FillAndExpand
				}
			};
		}

		private static Grid CreateRowGrid(string commandPath)
		{
			var grid = new Grid
			{
				BackgroundColor = Color.Transparent
			};
			// The star weights split the width 15/75/10: in a 300-wide row, that gives 45 for the
			// icon (column 0), 225 for the label (column 1) and 30 for the arrow (column 2).
			grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(.15, GridUnitType.Star) });
			grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(.75, GridUnitType.Star) });
			grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(.1, GridUnitType.Star) });
			var tapGesture = new TapGestureRecognizer();
			// The path resolves against the BindingContext the grid inherits from the page.
			tapGesture.SetBinding(TapGestureRecognizer.CommandProperty, new Binding(commandPath));
			grid.GestureRecognizers.Add(tapGesture);
			return grid;
		}

		private static ContentView CreateRowIcon(string source)
		{
			var iconView = new ContentView
			{
				Padding = new Thickness(0, 10),
				Content = new Image { Source = source }
			};
			Grid.SetColumn(iconView, 0);
			return iconView;
		}

		private static Label CreateRowLabel()
		{
			var label = new Label
			{
				FontSize = GetStaticResource<double>("MediumSize"),
				TextColor = GetStaticResource<Color>("Dark"),
				VerticalOptions = LayoutOptions.CenterAndExpand
			};
			Grid.SetColumn(label, 1);
			return label;
		}

		private static ContentView CreateRowArrow(Image arrow)
		{
			var arrowView = new ContentView
			{
				Padding = new Thickness(0, 10, 10, 10),
				HorizontalOptions = LayoutOptions.EndAndExpand,
				VerticalOptions = LayoutOptions.CenterAndExpand,
				Content = arrow
			};
			Grid.SetColumn(arrowView, 2);
			return arrowView;
		}

		private static Image CreateToggleArrow(string bindingPath)
		{
			var arrow = new Image
			{
				IsAnimationPlaying = true,
				Source = "uparrow.png"
			};
			// While the bound value matches "False", the source becomes downarrow.png; otherwise
			// the up arrow stays.
			var trigger = new DataTrigger(typeof(Image))
			{
				Binding = new Binding(bindingPath),
				Value = "False"
			};
			trigger.Setters.Add(new Setter { Property = Image.SourceProperty, Value = ImageSource.FromFile("downarrow.png") });
			arrow.Triggers.Add(trigger);
			return arrow;
		}
    }
}
