/*
 * Redraws the app's primary live tile from the current balance. Generate only starts loading the
 * fist image; the real work runs in its ImageOpened handler, after Generate has returned. That
 * handler draws the front as white, the fist, and a red or green balance badge at the top right.
 * When the balance is non-zero, it also draws a grey back listing each person in topPeople with a
 * short name and balance. Both faces are saved as JPEGs under /Shared/ShellContent in isolated
 * storage and given to the tile through isostore: URIs.
 */
using System;
using System.Collections.Generic;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using metrOWE.Helpers;
using metrOWE.ViewModels;
using Microsoft.Phone.Shell;

namespace metrOWE.Tile
{
    public static class TileGenerator
    {
        /// <summary>
        /// 173 pixels square is the standard tile size; every bitmap and backdrop here uses it.
        /// </summary>
        static Size _tileSize = new Size(173, 173);
        static SolidColorBrush _whiteBrush = new SolidColorBrush(Colors.White);
        static SolidColorBrush _blackBrush = new SolidColorBrush(Colors.Black);

        /// <summary>
        /// Alpha 190 of 255 makes the badge and balance colours partly see-through.
        /// </summary>
        static SolidColorBrush _redBrush = new SolidColorBrush(Color.FromArgb(190, 229, 20, 0));
        static SolidColorBrush _greenBrush = new SolidColorBrush(Color.FromArgb(190, 51, 153, 51));

        static FontFamily _semiBoldFont = new FontFamily("Segoe WP Semibold");
        static FontFamily _regularFont = new FontFamily("Segoe WP");
        static FontFamily _boldFont = new FontFamily("Segoe WP Bold");

        /// <summary>
        /// How many people the back of the tile has rows for.
        /// </summary>
        public static int TotalPeople = 3;

        public static void Generate(double balance, List<KeyValuePair<string, double>> topPeople)
        {
            // The first active tile is the application's primary tile; if there is none, nothing
            // is drawn.
            var tile = ShellTile.ActiveTiles.FirstOrDefault();

            if (tile == null) return;

            var tileData = new StandardTileData();

            // CreateOptions None starts loading at once instead of delaying creation, which the
            // ImageOpened handler relies on because the bitmap is never put on screen.
            var fistImage = new BitmapImage(new Uri("/Images/Fist.png", UriKind.Relative)) { CreateOptions = BitmapCreateOptions.None };

            fistImage.ImageOpened += (sender, e) =>
            {
                var fistImg = new Image()
                {
                    Source = fistImage,
                    Width = _tileSize.Width,
                    Height = _tileSize.Height
                };

                var whiteRect = new Rectangle()
                {
                    Width = _tileSize.Width,
                    Height = _tileSize.Height,
                    Fill = _whiteBrush
                };

                var greyRect = new Rectangle()
                {
                    Width = _tileSize.Width,
                    Height = _tileSize.Height,
                    Fill = new SolidColorBrush(Color.FromArgb(255, 217, 217, 217))
                };

                // Zero counts as a debt here, but a zero balance never gets a badge, so in
                // practice only the sign of a non-zero balance picks the colour.
                var isCredit = balance > 0;

                var bal = MoneyFormatter.Format(balance);

                //render balance
                var balText = new TextBlock()
                {
                    Text = bal,
                    FontSize = 24,
                    Foreground = _whiteBrush,
                    FontFamily = _semiBoldFont
                };

                // Being 12 pixels wider than the text leaves 6 pixels each side: with text 80
                // wide, the badge spans X 81 to 173 and the text starts at 87.
                var balRect = new Rectangle()
                {
                    Height = 32,
                    Width = balText.ActualWidth + 12
                };

                if (isCredit)
                {
                    balRect.Fill = _greenBrush;
                }
                else
                {
                    balRect.Fill = _redBrush;
                }

                var pathFront = "/Shared/ShellContent/tile_front.jpg";
                var pathBack = "/Shared/ShellContent/tile_back.jpg";
                var isoFront = string.Format("isostore:{0}", pathFront);
                var isoBack = string.Format("isostore:{0}", pathBack);

                using (IsolatedStorageFile file = IsolatedStorageFile.GetUserStoreForApplication())
                {
                    // Live tile images must sit under /Shared/ShellContent, so the folder is
                    // created on first use.
                    if (!file.DirectoryExists("/Shared/ShellContent"))
                    {
                        file.CreateDirectory("/Shared/ShellContent");
                    }

                    //render front background
                    var bmpFront = new WriteableBitmap((int)_tileSize.Width, (int)_tileSize.Height);
                    // White is drawn first so the fist image lies over an opaque background.
                    bmpFront.Render(whiteRect, new TranslateTransform());
                    bmpFront.Render(fistImg, new TranslateTransform { X = 0, Y = 0 });

                    //if there is a balance then show it
                    if (balance != 0)
                    {
                        bmpFront.Render(balRect, new TranslateTransform { X = _tileSize.Width - balRect.Width, Y = 0 });
                        bmpFront.Render(balText, new TranslateTransform { X = _tileSize.Width - balRect.Width + 6, Y = 0 });
                    }

                    //save front background
                    IsolatedStorageFileStream fileFront = file.CreateFile(pathFront);
                    // Invalidate pushes the pending Render calls into the pixels before saving;
                    // quality 100 is the highest JPEG setting.
                    bmpFront.Invalidate();
                    bmpFront.SaveJpeg(fileFront, (int)_tileSize.Width, (int)_tileSize.Height, 0, 100);
                    fileFront.Close();

                    //show new background
                    tileData.BackgroundImage = new Uri(isoFront, UriKind.Absolute);

                    //if there is a balance then show back of tile
                    if (balance != 0)
                    {
                        //render back
                        var bmpBack = new WriteableBitmap((int)_tileSize.Width, (int)_tileSize.Height);
                        bmpBack.Render(greyRect, new TranslateTransform());

                        //render top people

                        var rowHeight = 54;
                        // Each row is 54 pixels tall and the name sits 3 pixels below the row top,
                        // so for i = 2 the name is drawn at Y 111.
                        var rowOffset = 3;

                        for (int i = 0; i < topPeople.Count; i++)
                        {
                            var person = topPeople[i];

                            var nameText = new TextBlock()
                            {
                                Text = NameFormatter.ShortName(person.Key),
                                FontSize = 22,
                                Foreground = _blackBrush,
                                FontFamily = _semiBoldFont
                            };

                            bmpBack.Render(nameText, new TranslateTransform { X = 8, Y = i * rowHeight + rowOffset });

                            //render balance
                            var personBalText = new TextBlock()
                            {
                                Text = MoneyFormatter.Format(person.Value),
                                FontSize = 22,
                                Foreground = person.Value < 0 ? _redBrush : _greenBrush,
                                FontFamily = _semiBoldFont
                            };

                            // The balance starts at the row top plus the name's height minus one,
                            // about four pixels above where the name's box ends, so it tucks right
                            // under the name.
                            var dy = nameText.ActualHeight - 1;

                            bmpBack.Render(personBalText, new TranslateTransform { X = 8, Y = i * rowHeight + dy });
                        }

                        //save back background
                        IsolatedStorageFileStream fileBack = file.CreateFile(pathBack);
                        bmpBack.Invalidate();
                        bmpBack.SaveJpeg(fileBack, (int)_tileSize.Width, (int)_tileSize.Height, 0, 100);
                        fileBack.Close();

                        //show new background
                        tileData.BackBackgroundImage = new Uri(isoBack, UriKind.Absolute);
                    }
                }

                // Update runs only after both files are closed, so the tile reads complete images;
                // when the balance is zero, this update sets no back image.
                tile.Update(tileData);
            };
        }
    }
}
