/*
 * Plain record pairing an id and a caption with a WPF BitmapImage picture.
 */
using Simulator.ServiceClasses;
using System.Windows.Media.Imaging;
using System;
using System.Windows.Controls;
using Newtonsoft.Json;
using System.Windows;

namespace Simulator.DataClasses
{
    public class ImageAsset
    {
        public Guid Id { get; set; }
        public string Caption { get; set; }

        public BitmapImage Picture { get; set; }
    }
}
