using System.Windows.Media.Imaging;

internal sealed class PageImageModel : NotifyingModel
{
	private int renderVersion;

	private BitmapSource bitmap;

	private bool isLoading = true;

	private double imageBoxWidth = double.NaN;

	private double imageBoxHeight = double.NaN;

	private double pageWidth = 300.0;

	private double pageHeight = 450.0;

	public bool IsLoading
	{
		get
		{
			return isLoading;
		}
		set
		{
			isLoading = value;
			RaisePropertyChanged(CallerCheck.GetString(1061116548));
		}
	}

	public int RenderVersion
	{
		get
		{
			return renderVersion;
		}
		set
		{
			renderVersion = value;
		}
	}

	public double ImageBoxWidth
	{
		get
		{
			return imageBoxWidth;
		}
		set
		{
			imageBoxWidth = value;
		}
	}

	public double ImageBoxHeight
	{
		get
		{
			return imageBoxHeight;
		}
		set
		{
			imageBoxHeight = value;
		}
	}

	public BitmapSource Bitmap
	{
		get
		{
			return bitmap;
		}
		set
		{
			if (bitmap != value)
			{
				BitmapSource img = bitmap;
				bitmap = value;
				IsLoading = bitmap == null;
				RaisePropertyChanged(CallerCheck.GetString(1061116596));
				if (img != null)
				{
					BitmapConverter.TrackAllocation(img);
				}
			}
		}
	}

	public double PageWidth
	{
		get
		{
			return pageWidth;
		}
		set
		{
			pageWidth = value;
			RaisePropertyChanged(CallerCheck.GetString(1061116583));
		}
	}

	public double PageHeight
	{
		get
		{
			return pageHeight;
		}
		set
		{
			pageHeight = value;
			RaisePropertyChanged(CallerCheck.GetString(1061116631));
		}
	}
}
