// Does the phone's part: starts the app on the stand-in phone, then prints what the main page shows.
using System;
using System.Windows;
using Microsoft.Phone.Controls;
using metrOWE;
using metrOWE.ViewModels;
using StandIn;

Phone.Launch(typeof(App).Assembly);

var page = (MainPage)((PhoneApplicationFrame)Application.Current.RootVisual).Content;
var model = (MainViewModel)page.DataContext;
Console.WriteLine();
Console.WriteLine("main page: {0} {1}", model.BalanceLabel, model.BalanceDisplay);
Console.WriteLine("open entries: {0}, people: {1}", model.Entries.Count, model.GroupedEntries.Count);
