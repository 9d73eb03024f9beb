using UnityEngine;

/// <summary>
/// CPU box blur for small readable textures, such as a scaled-down screen capture.
/// </summary>
public static class BlurImage
{
	/// <summary>
	/// Blurs the image in place and returns it. Each iteration averages every pixel with its
	/// neighbours up to radius away, first along rows, then along columns; near the edges only the
	/// pixels inside the image count.
	/// </summary>
	public static Texture2D FastBlur(Texture2D image, int radius, int iterations)
	{
		if (image == null || radius < 1 || iterations < 1)
		{
			return image;
		}

		int width = image.width;
		int height = image.height;
		Color[] pixels = image.GetPixels();
		Color[] buffer = new Color[pixels.Length];

		for (int i = 0; i < iterations; i++)
		{
			// Rows into the buffer, then columns back into pixels.
			BlurPass(pixels, buffer, width, height, radius, 1, width);
			BlurPass(buffer, pixels, height, width, radius, width, 1);
		}

		image.SetPixels(pixels);
		image.Apply();

		return image;
	}

	/// <summary>
	/// One pass along lines of the given length. A pixel's index is line * lineStep + k * step.
	/// The window sum is kept running, so the cost does not grow with the radius.
	/// </summary>
	static void BlurPass(Color[] src, Color[] dst, int length, int lines, int radius, int step, int lineStep)
	{
		for (int line = 0; line < lines; line++)
		{
			int start = line * lineStep;
			float r = 0, g = 0, b = 0, a = 0;
			int count = 0;

			// The window for k = 0 is 0..radius.
			for (int k = 0; k <= radius && k < length; k++)
			{
				Color c = src[start + k * step];
				r += c.r; g += c.g; b += c.b; a += c.a;
				count++;
			}

			for (int k = 0; k < length; k++)
			{
				dst[start + k * step] = new Color(r / count, g / count, b / count, a / count);

				// Slide the window: drop k - radius, take in k + radius + 1.
				int drop = k - radius;
				if (drop >= 0)
				{
					Color c = src[start + drop * step];
					r -= c.r; g -= c.g; b -= c.b; a -= c.a;
					count--;
				}
				int take = k + radius + 1;
				if (take < length)
				{
					Color c = src[start + take * step];
					r += c.r; g += c.g; b += c.b; a += c.a;
					count++;
				}
			}
		}
	}
}
