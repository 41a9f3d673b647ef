/*
 * Image loader settings for a threshold and a sample size.
 */
namespace ibex4.interfaces
{
	interface SubsamplingImageLoader
	{
		void setThreshold(int t);
		void setSampleSize(int s);
	}
}
