/*
 * Holds one recorded sample: a FIT DateTime with its timestamp, distance, heart rate and speed. In
 * riding mode it also holds GPS coordinates and altitude. The constructors differ in how much they
 * fill, and any field a constructor skips keeps its default.
 */
using UnityEngine;

public class Enregistrement {

		public long timestamp;
		public float distance;
		public long tempsActivite;
		public short frequenceCardiaque;

		public Dynastream.Fit.DateTime dtime;
		public float speed;

		public float altitude;

		public int gpsX;
		public int gpsY;

		public Enregistrement()
		{

		}
		
		
	public Enregistrement(uint fitTimestamp, float dist, int freq)
	{
		timestamp = fitTimestamp;
		dtime = new Dynastream.Fit.DateTime(fitTimestamp);
		distance = dist;
		// The narrowing cast keeps only the low 16 bits, so values above 32767 wrap around.
		frequenceCardiaque = (short) freq;
		speed = 0;
	}

	public Enregistrement(Dynastream.Fit.DateTime dt, float dist, int freq)
	{
		dtime = dt;
		timestamp = dt.GetTimeStamp ();
		distance = dist;
		frequenceCardiaque = (short) freq;
		speed = 0;
	}

	public Enregistrement(Dynastream.Fit.DateTime dt, float dist, int freq, float speedValue)
	{
		dtime = dt;
		timestamp = dt.GetTimeStamp ();
		distance = dist;
		frequenceCardiaque = (short) freq;
		
		// A speed outside the range from 0 up to (but not including) 4096 is stored as 0.
		if (speedValue >= 0 && speedValue < 4096)
		{
			speed = speedValue;
		}
		else
		{
			speed = 0;
		}
    }

			public Enregistrement(Dynastream.Fit.DateTime dt, float dist, int freq, float speedValue, int lon, int lat, float height)
	{
		dtime = dt;
		timestamp = dt.GetTimeStamp ();
		distance = dist;
		frequenceCardiaque = (short) freq;
		
		if (speedValue >= 0 && speedValue < 4096)
		{
			speed = speedValue;
		}
		else
		{
			speed = 0;
		}
			// GPS and altitude are only kept in riding mode, and the altitude is halved, so 300 is
			// stored as 150.
			if (Preferences.Instance.ridingMode)
			{
				gpsX = lon;
				gpsY = lat;
				altitude = height/2f;
			}
    }
}
