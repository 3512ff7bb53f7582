/*
 * Maps an ImageSourceCategory value to the full path of a PNG icon, for use in WPF bindings. The
 * icon sits in an Image folder inside the parent of the folder that holds the running assembly.
 * Convert returns an empty string when the value cannot be unboxed as an ImageSourceCategory, the
 * folder has no parent, or the category has no case. Binding back from a path to a category is not
 * supported.
 */
using ModelCheck;
using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Windows.Data;

namespace Revit2GFCControls.ModelCheckReport.Converters
{
    //将ImageSourceCategory 转换为Source
    internal class CategoryToSourceConverter : IValueConverter
    {
        #region 方法重载

        //convert
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string ret = string.Empty;

            try
            {
                ImageSourceCategory category = (ImageSourceCategory) value;

                #region 图片路径 

                // Location is the path of the assembly file itself, so its directory is taken on
                // the next step before going up one level.
                var assemblyDirectory = Assembly.GetExecutingAssembly().Location;

                //当前所加载程序集的目录
                var currentDirectoryInfo = new DirectoryInfo(Path.GetDirectoryName(assemblyDirectory));

                //拼接目录的父级目录
                DirectoryInfo parentDirectoryInfo = currentDirectoryInfo.Parent;
                // An assembly stored at a drive root has no parent folder, so no path can be built
                // and the empty string is returned.
                if (parentDirectoryInfo == null) return ret;

                // Example: an assembly at C:\App\bin\X.dll gives C:\App\Image\, so eLocate becomes
                // C:\App\Image\Locate.png.
                string currentDirectory = parentDirectoryInfo.FullName + "\\Image\\";

                #endregion 图片路径

                // A category with no case below leaves ret as the empty string.
                switch (category)
                {
                    case ImageSourceCategory.eLocate:
                        ret = currentDirectory + "Locate.png";
                        break;

                    case ImageSourceCategory.eRefresh:
                        ret = currentDirectory + "Refresh.png";
                        break;

                    case ImageSourceCategory.ePostRefresh:
                        ret = currentDirectory + "PostRefresh.png";
                        break;

                    case ImageSourceCategory.eIgnore:
                        ret = currentDirectory + "Ignore.png";
                        break;

                    case ImageSourceCategory.ePostIgnore:
                        ret = currentDirectory + "PostIgnore.png";
                        break;

                    case ImageSourceCategory.eAutoCorrect:
                        ret = currentDirectory + "AutoCorrect.png";
                        break;

                    case ImageSourceCategory.ePostAutoCorrect:
                        ret = currentDirectory + "PostAutoCorrect.png";
                        break;
                }
            }
            catch (Exception)
            {
            }

            // Any exception, such as a failed cast, is swallowed, so the binding gets an empty
            // string.
            return ret;
        }

        //convertback
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #endregion 方法重载
    }
}
