using Microsoft.Maui;
using Microsoft.Maui.Controls;
namespace RentaVik.Views {
    public partial class BrandsPage : global::Microsoft.Maui.Controls.ContentPage {
        
        private sealed class BrandCellTemplate {
            
            internal global::System.Object LoadDataTemplate() {
                global::Microsoft.Maui.Controls.Label titleLabel = new global::Microsoft.Maui.Controls.Label();
                global::Microsoft.Maui.Controls.StackLayout titleLayout = new global::Microsoft.Maui.Controls.StackLayout();
                global::Microsoft.Maui.Controls.Image logoImage = new global::Microsoft.Maui.Controls.Image();
                global::Microsoft.Maui.Controls.Image canadianCompanyImage = new global::Microsoft.Maui.Controls.Image();
                global::Microsoft.Maui.Controls.Image parentCompanyImage = new global::Microsoft.Maui.Controls.Image();
                global::Microsoft.Maui.Controls.StackLayout iconsLayout = new global::Microsoft.Maui.Controls.StackLayout();
                global::Microsoft.Maui.Controls.StackLayout rowLayout = new global::Microsoft.Maui.Controls.StackLayout();
                global::Microsoft.Maui.Controls.StackLayout cellLayout = new global::Microsoft.Maui.Controls.StackLayout();
                global::Microsoft.Maui.Controls.ViewCell cell = new global::Microsoft.Maui.Controls.ViewCell();
                cellLayout.SetValue(global::Microsoft.Maui.Controls.View.HorizontalOptionsProperty, global::Microsoft.Maui.Controls.LayoutOptions.FillAndExpand);
                cellLayout.SetValue(global::Microsoft.Maui.Controls.View.VerticalOptionsProperty, global::Microsoft.Maui.Controls.LayoutOptions.Fill);
                cellLayout.SetValue(global::Microsoft.Maui.Controls.VisualElement.MinimumHeightRequestProperty, 55.0);
                rowLayout.SetValue(global::Microsoft.Maui.Controls.StackLayout.OrientationProperty, global::Microsoft.Maui.Controls.StackOrientation.Horizontal);
                rowLayout.SetValue(global::Microsoft.Maui.Controls.View.HorizontalOptionsProperty, global::Microsoft.Maui.Controls.LayoutOptions.FillAndExpand);
                rowLayout.SetValue(global::Microsoft.Maui.Controls.View.VerticalOptionsProperty, global::Microsoft.Maui.Controls.LayoutOptions.FillAndExpand);
                titleLayout.SetValue(global::Microsoft.Maui.Controls.View.VerticalOptionsProperty, global::Microsoft.Maui.Controls.LayoutOptions.Center);
                titleLayout.SetValue(global::Microsoft.Maui.Controls.View.HorizontalOptionsProperty, global::Microsoft.Maui.Controls.LayoutOptions.StartAndExpand);
                titleLabel.SetBinding(global::Microsoft.Maui.Controls.Label.TextProperty, new global::Microsoft.Maui.Controls.Binding("title"));
                titleLabel.SetValue(global::Microsoft.Maui.Controls.View.MarginProperty, new global::Microsoft.Maui.Thickness(15, 0, 10, 0));
                titleLabel.SetValue(global::Microsoft.Maui.Controls.Label.FontSizeProperty, global::Microsoft.Maui.Controls.Device.GetNamedSize(global::Microsoft.Maui.Controls.NamedSize.Small, titleLabel.GetType()));
                titleLabel.SetValue(global::Microsoft.Maui.Controls.Label.FontFamilyProperty, "OpenSans-Regular");
                titleLabel.SetValue(global::Microsoft.Maui.Controls.Label.TextColorProperty, global::Microsoft.Maui.Graphics.Colors.Black);
                titleLabel.SetValue(global::Microsoft.Maui.Controls.View.VerticalOptionsProperty, global::Microsoft.Maui.Controls.LayoutOptions.CenterAndExpand);
                titleLabel.SetValue(global::Microsoft.Maui.Controls.View.HorizontalOptionsProperty, global::Microsoft.Maui.Controls.LayoutOptions.Start);
                titleLayout.Children.Add(titleLabel);
                rowLayout.Children.Add(titleLayout);
                iconsLayout.SetValue(global::Microsoft.Maui.Controls.View.VerticalOptionsProperty, global::Microsoft.Maui.Controls.LayoutOptions.Center);
                iconsLayout.SetValue(global::Microsoft.Maui.Controls.View.HorizontalOptionsProperty, global::Microsoft.Maui.Controls.LayoutOptions.End);
                iconsLayout.SetValue(global::Microsoft.Maui.Controls.StackLayout.OrientationProperty, global::Microsoft.Maui.Controls.StackOrientation.Horizontal);
                iconsLayout.SetValue(global::Microsoft.Maui.Controls.StackBase.SpacingProperty, 2.0);
                logoImage.SetBinding(global::Microsoft.Maui.Controls.Image.SourceProperty, new global::Microsoft.Maui.Controls.Binding("img_LB"));
                logoImage.SetValue(global::Microsoft.Maui.Controls.View.MarginProperty, new global::Microsoft.Maui.Thickness(0, 0, 7, 0));
                logoImage.SetValue(global::Microsoft.Maui.Controls.View.HorizontalOptionsProperty, global::Microsoft.Maui.Controls.LayoutOptions.Start);
                logoImage.SetValue(global::Microsoft.Maui.Controls.View.VerticalOptionsProperty, global::Microsoft.Maui.Controls.LayoutOptions.CenterAndExpand);
                logoImage.SetValue(global::Microsoft.Maui.Controls.VisualElement.HeightRequestProperty, 25.0);
                iconsLayout.Children.Add(logoImage);
                canadianCompanyImage.SetBinding(global::Microsoft.Maui.Controls.Image.SourceProperty, new global::Microsoft.Maui.Controls.Binding("img_Canadian_Company"));
                canadianCompanyImage.SetValue(global::Microsoft.Maui.Controls.View.HorizontalOptionsProperty, global::Microsoft.Maui.Controls.LayoutOptions.Start);
                canadianCompanyImage.SetValue(global::Microsoft.Maui.Controls.View.VerticalOptionsProperty, global::Microsoft.Maui.Controls.LayoutOptions.CenterAndExpand);
                canadianCompanyImage.SetValue(global::Microsoft.Maui.Controls.VisualElement.HeightRequestProperty, 25.0);
                iconsLayout.Children.Add(canadianCompanyImage);
                parentCompanyImage.SetBinding(global::Microsoft.Maui.Controls.Image.SourceProperty, new global::Microsoft.Maui.Controls.Binding("img_Parent_Company"));
                parentCompanyImage.SetValue(global::Microsoft.Maui.Controls.View.HorizontalOptionsProperty, global::Microsoft.Maui.Controls.LayoutOptions.Start);
                parentCompanyImage.SetValue(global::Microsoft.Maui.Controls.View.VerticalOptionsProperty, global::Microsoft.Maui.Controls.LayoutOptions.CenterAndExpand);
                parentCompanyImage.SetValue(global::Microsoft.Maui.Controls.VisualElement.HeightRequestProperty, 20.0);
                iconsLayout.Children.Add(parentCompanyImage);
                rowLayout.Children.Add(iconsLayout);
                cellLayout.Children.Add(rowLayout);
                cell.View = cellLayout;
                return cell;
            }
        }
    }
}
