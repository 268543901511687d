/*
 * Lets the user browse stored images by topic, pick one, add image files to a topic and delete
 * selected images. Picking a topic starts a BackgroundWorker that, off the UI thread, gets the
 * topic's image ids from ImageFacade, fills a static preview cache and returns the preview byte
 * arrays. Its completion handler then adds those arrays to imagesView. Each preview array is also
 * mapped to its id in an instance dictionary, and every later step that goes from a list item back
 * to an id uses that map. A caller reads IsImageSelected and SelectedImage after the control hides
 * itself.
 */
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using Dorleria.IA_Testing.Converters;
using Dorleria.NetExam.Common;
using Dorleria.NetExam.Infrastructure.Common.Data;
using Dorleria.NetExam.Infrastructure.Common.Enums;
using Dorleria.NetExam.Infrastructure.EF.Shared.Entities;
using Dorleria.NetExam.Infrastructure.LiteDB.Services.Catalogizer;
using Dorleria.NetExam.Infrastructure.Collections;
using AutoMapper;
using System.ComponentModel;
using System;
using System.Linq;
using System.Collections;
using Dorleria.NetExam.Infrastructure.Facades.Image;
using Unity;
using Dorleria.NetExam.Infrastructure.EF.Shared.Services;
using Dorleria.Toolkit;
using Dorleria.Toolkit.Localization;
using Microsoft.Win32;

namespace Dorleria.IA_Testing.Modal_Windows
{
    public partial class ImageLibrary
    {
        private readonly BackgroundWorker m_imageLoader = new BackgroundWorker();
        /// <summary>
        /// Keyed by array reference, not by content. Lookups work because the arrays placed in
        /// imagesView are the same instances stored here, taken from the shared preview cache.
        /// Entries are added on each load and never removed.
        /// </summary>
        private readonly Dictionary<byte[], Guid> m_imageToGuidDictionary = new Dictionary<byte[], Guid>();

        public ImageLibrary()
        {
            // Unity fills the [Dependency] properties here, and LoadDbAsync below uses
            // ImageFacade, so this call must come first.
            this.BuildUp();
            // Runs before InitializeComponent, so the NoImage resource is already in Resources
            // while the markup loads.
            InitializeAdditionalResources();
            InitializeComponent();
            m_imageLoader.WorkerSupportsCancellation = true;
            m_imageLoader.DoWork += imageLoader_DoWork;
            m_imageLoader.RunWorkerCompleted += imageLoader_RunWorkerCompleted;
            // Not waited on: the theme fetch may resume on this UI thread, which a blocking wait
            // would hold for good. LoadDbAsync reports a failure and leaves the topic list empty.
            _ = LoadDbAsync();
            // Multiple selection lets the delete button remove several images at once;
            // selectButton_Click narrows the selection back to one.
            imagesView.SelectionMode = SelectionMode.Multiple;
        }
        [Dependency]
        public IQuestionCategoryService QuestionCategoryService { get; set; }

        [Dependency]
        public IImagesService ImagesService { get; set; }

        [Dependency]
        public ICatalogizer Catalogizer { get; set; }

        [Dependency]
        public IMapper Mapper { get; set; }

        [Dependency]
        public IImageFacade ImageFacade { get; set; }

        private SubjectList FormSubjectList => (SubjectList)Resources["subjectList"];
        /// <summary>
        /// Requires a selected item: its preview array is looked up by reference in
        /// m_imageToGuidDictionary.
        /// </summary>
        public Guid SelectedImageId => m_imageToGuidDictionary[(byte[])imagesView.SelectedItem];

        public byte[] SelectedImage
        {
            get
            {
                var selectedImageId = SelectedImageId;
                // Blocks until the full-size image for the selected id arrives; when the facade
                // returns null, the preview bytes shown in the list are returned instead.
                var selectedImage = ImageFacade.GetImageAsync(selectedImageId, EImageType.Full).Result;
                if (selectedImage != null)
                    return selectedImage;
                return (byte[])imagesView.SelectedItem;
            }
        }
        public bool IsImageSelected { get; set; }

        private async Task LoadDbAsync()
        {
            try
            {
                var subjectData = await ImageFacade.GetImageThemeListAsync();
                // A null or empty result leaves the topic list unchanged.
                if (!(subjectData?.Count > 0))
                    return;

                subjectData.ForEach(x => FormSubjectList.Add(x));
            }
            catch (Exception ex)
            {
                // No owner given: the main window may still be under construction, and unshown.
                MsgWindow.Show(ex.Message, "", EMsgWindowType.Informaton);
            }
        }

        private void InitializeAdditionalResources()
        {
            Resources.MergedDictionaries.Add(new ResourceDictionary
            {
                {
                    "NoImage", new BitmapImage(new Uri(
                        ".." + CommonConfiguration.ThemedImgPath + "/no_image.png", UriKind.Relative))
                }
            });
        }

        private void cancelButton_Click(object sender, RoutedEventArgs e)
        {
            IsImageSelected = false;
            Visibility = Visibility.Hidden;
        }

        private void subjectListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Other handlers call this with null arguments to reload the current topic; with no
            // topic selected the image list is only cleared.
            if (subjectListView.SelectedItem == null)
            {
                imagesView.Items.Clear();
                return;
            }

            // A reload requested while a load is still running is dropped, not queued.
            if (m_imageLoader.IsBusy) { return; }

            // The control stays disabled until RunWorkerCompleted re-enables it, which it does
            // after a throw in DoWork too.
            IsEnabled = false;
            imagesView.Items.Clear();

            var subject = (Theme)subjectListView.SelectedItem;
            Cursor = Cursors.Wait;

            // DoWork ignores this argument and reads the topic itself through the dispatcher.
            m_imageLoader.RunWorkerAsync(subject);
            imageDefault.Visibility = Visibility.Collapsed;
        }

        private void imageLoader_DoWork(object sender, DoWorkEventArgs e)
        {
            e.Result = LoadImagesForCurrentCategory();
        }

        private void imageLoader_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            Cursor = Cursors.Arrow;
            // A throw in DoWork makes e.Result throw, so the error is shown instead.
            if (e.Error != null)
                MsgWindow.Show(Application.Current.MainWindow, e.Error.Message, "", EMsgWindowType.Informaton);
            else
                ((List<byte[]>)e.Result).ForEach(x => imagesView.Items.Add(x));

            // Shows the placeholder image when the topic has no images or the load failed.
            imageDefault.Visibility = imagesView.Items.Count == 0 ? Visibility.Visible : Visibility.Collapsed;
            IsEnabled = true;
        }

        /// <summary>
        /// Shared by all instances for the life of the process, so a preview fetched once is reused
        /// on every later load and is never evicted.
        /// </summary>
        private static readonly Dictionary<Guid, byte[]> s_imagePreviewsMap = new Dictionary<Guid, byte[]>();

        private void EnsureLoadedImages(IEnumerable<Guid> imgGuidList)
        {
            // Only ids not yet cached are fetched: for ids {A, B, C} with A cached, B and C are
            // fetched. A duplicate id is fetched twice, and the last write wins.
            var toLoad = imgGuidList.Where(guid => !s_imagePreviewsMap.ContainsKey(guid)).ToList();
            if (toLoad.Count <= 0)
                return;


            var loadResult = toLoad
                .Select(imageId =>
                {
                    // Fetches each small image in turn and blocks on the task; a null result is
                    // cached as null as well.
                    var img = ImageFacade.GetImageAsync(imageId, EImageType.Short).Result;

                    return new Tuple<Guid, byte[]>(imageId, img);
                })
                .ToList();

            loadResult.ForEach(x => { s_imagePreviewsMap[x.Item1] = x.Item2; });
        }

        private List<byte[]> GetImagePreviewListByIds(IEnumerable<Guid> imgGuidList)
        {
            // Materialized once, so loading and reading back enumerate the same ids, and the
            // result keeps their order.
            var imgGuidListAsList = imgGuidList.ToList();
            EnsureLoadedImages(imgGuidListAsList);
            return imgGuidListAsList
                .Select(guid => s_imagePreviewsMap[guid])
                .ToList();
        }

        private List<byte[]> LoadImagesForCurrentCategory()
        {
            bool isUserOwner = false;
            Theme currentTheme = null;
            // WPF controls can only be read on their own thread, so this worker-thread method
            // reads the owner radio button and the current topic through the dispatcher.
            Dispatcher.Invoke(() =>
            {
                isUserOwner = rbImagesUser.IsChecked.GetValueOrDefault();
                currentTheme = subjectListView.SelectedItem as Theme;
            });

            // User images are found by topic name and others by topic id; the list is indexed
            // below alongside the previews.
            var imgGuidList = isUserOwner
                ? ImageFacade.GetUserImageIdListByThemeName(currentTheme.Name)
                : ImageFacade.GetImageIdListByThemeId(currentTheme.Id);

            var imgPreviewList = GetImagePreviewListByIds(imgGuidList);
            // Pairs preview i with id i, so the third preview maps to the third id.
            for (var i = 0; i < imgGuidList.Count; i++)
                m_imageToGuidDictionary[imgPreviewList[i]] = imgGuidList[i];
            return imgPreviewList;
        }

        private void selectButton_Click(object sender, RoutedEventArgs e)
        {
            if (imagesView.SelectedItem == null)
            {
                MsgWindow.Show(Application.Current.MainWindow, "Выберите изображение");
                return;
            }

            // The last entry of SelectedItems becomes SelectedItem, which SelectedImageId and
            // SelectedImage then read.
            imagesView.SelectedItem = imagesView.SelectedItems[imagesView.SelectedItems.Count - 1];
            IsImageSelected = true;
            Visibility = Visibility.Hidden;
        }

        private void AddImage(string fileName, Theme curCategory)
        {
            // 1 MB equals 1048576 bytes. A file of exactly that size is rejected too, so the
            // length always fits the int casts below.
            const int b1Mb = 1048576;
            FileInfo fi = new FileInfo(fileName);
            if (fi.Length >= b1Mb)
            {
                MsgWindow.Show(Application.Current.MainWindow, "Максимальный допустимый вес файла: 1 Мб");
                return;
            }

            UInt64 fileSize = Convert.ToUInt32(fi.Length);
            using FileStream fs = new FileStream(fileName, FileMode.Open, FileAccess.Read);
            Byte[] img = new Byte[fileSize];
            fs.Read(img, 0, (int)fileSize);
            BitmapImage bi = ImageConverter.ConvertBytesToImage(img);
            // Both sides must be at least 200 pixels; for example, 250x199 is rejected.
            if (bi.PixelHeight < 200 || bi.PixelWidth < 200)
            {
                MsgWindow.Show(Application.Current.MainWindow, "Минимальный размер изображения: 200х200 пикселей");
                return;
            }
            // Matches an existing category by name. If none is found, a new one reuses the theme's
            // id and name and is inserted below.
            var category = QuestionCategoryService.FirstOrDefault(category => category.Name == curCategory.Name);
            if (category == null)
            {
                category = new QuestionCategory() { Id = curCategory.Id, Name = curCategory.Name };
            }
            Dorleria.NetExam.Infrastructure.EF.Shared.Entities.Image imageToDb = new Dorleria.NetExam.Infrastructure.EF.Shared.Entities.Image
            {
                Id = Guid.NewGuid(),
                IsUserOwner = true,
                Name = Guid.NewGuid().ToString(),
                CategoryId = category.Id,
                QuestionCategory = category,
                BigImage = img
            };

            // Scales the thumbnail to 100 pixels high and keeps the aspect ratio: a 400-wide,
            // 300-high image gives ratio 3, height 100, width 133.
            Double ratio = bi.PixelHeight / 100d;
            Int32 height = (int)(bi.PixelHeight / ratio);
            Int32 width = (int)(bi.PixelWidth / ratio);
            // The thumbnail is made from the file on disk rather than from the bytes read above,
            // and it is saved as JPEG.
            using var sourceImage = System.Drawing.Image.FromFile(fileName);
            using var newImage = sourceImage.GetThumbnailImage(width, height, () => false, IntPtr.Zero);
            using MemoryStream memstream = new MemoryStream();
            newImage.Save(memstream, System.Drawing.Imaging.ImageFormat.Jpeg);
            imageToDb.SmallImage = memstream.ToArray();

            category.Images.Add(imageToDb);
            // Only a category not yet stored is inserted; for an existing one the image is only
            // added to its Images collection. BtnAddImage_Click commits once all files have been
            // processed.
            if (!QuestionCategoryService.Exists(category.Id))
                QuestionCategoryService.Insert(category, true);

            // The new thumbnail shows at once but has no id mapping; the reload in
            // BtnAddImage_Click rebuilds the list with mapped entries.
            imagesView.Items.Add(imageToDb.SmallImage);
        }

        private void BtnAddImage_Click(object sender, RoutedEventArgs e)
        {
            var selTheme = subjectListView.SelectedItem as Theme;
            {
                if (selTheme == null)
                {
                    MsgWindow.Show(Application.Current.MainWindow,
                        (string)LocalizableString.Create("ImageLibrary.SelectCategory",
                            "Выберите категорию, в которую будет добавлена картинка"));
                    return;
                }
            }

            OpenFileDialog dlg = new OpenFileDialog();
            dlg.Multiselect = true;
            dlg.DefaultExt = ".png";
            dlg.Filter = "Image Files|*.jpg;*.gif;*.bmp;*.png;";
            var result = dlg.ShowDialog();
            if (result != true)
                return;

            foreach (var fileName in dlg.FileNames)
                AddImage(fileName, selTheme);
            // One commit covers every file added above; a file rejected by a check adds nothing.
            QuestionCategoryService.UnitOfWork.CommitTransaction();

            subjectListView_SelectionChanged(null, null);
        }

        private void BtnDelImage_Click(object sender, RoutedEventArgs e)
        {
            // Every selected image is deleted inside one transaction.
            ImagesService.UnitOfWork.StartTransaction();

            // Removing the current SelectedItem makes the next selected item current, so the loop
            // ends once the whole selection is gone.
            while (imagesView.SelectedItem != null)
            {
                var imgGuid = m_imageToGuidDictionary[(byte[])imagesView.SelectedItem];
                ImagesService.Delete(imgGuid, true);
                imagesView.Items.Remove(imagesView.SelectedItem);
            }

            ImagesService.UnitOfWork.CommitTransaction();
        }

        private void rbImages_Click(object sender, RoutedEventArgs e)
        {
            // Switching between user and other images reloads the current topic.
            subjectListView_SelectionChanged(null, null);
        }

        private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Reloads each time the control becomes visible, because select and cancel hide it
            // instead of closing it.
            if (e.NewValue != null && (bool)e.NewValue)
                subjectListView_SelectionChanged(null, null);
        }

        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            IsImageSelected = false;
            Visibility = Visibility.Hidden;
        }
    }
}
