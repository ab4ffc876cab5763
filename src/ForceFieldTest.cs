using System;

/// <summary>
/// A particle force-field simulation: each iteration advances a swarm through the given span of
/// simulated seconds under a softened central pull, a swirl that bends the paths without adding
/// energy, and drag, so the swarm stays bounded however long it runs.
/// </summary>
class ForceFieldTest : BenchmarkTest
{
	private const int ParticleCount = 128;
	private const double TimeStep = 1.0 / 60.0;
	private const double Softening = 0.05;
	private const double Swirl = 0.8;
	private const double Drag = 0.02;

	private readonly int steps;
	private readonly double[] px = new double[ParticleCount];
	private readonly double[] py = new double[ParticleCount];
	private readonly double[] vx = new double[ParticleCount];
	private readonly double[] vy = new double[ParticleCount];

	public ForceFieldTest(double seconds)
	{
		steps = Math.Max(1, (int)Math.Round(seconds / TimeStep));
		// Evenly on a ring, at rest.
		for (int i = 0; i < ParticleCount; i++) {
			double angle = 2 * Math.PI * i / ParticleCount;
			px[i] = Math.Cos(angle);
			py[i] = Math.Sin(angle);
		}
	}

	protected override void IterateTest()
	{
		for (int s = 0; s < steps; s++) {
			for (int i = 0; i < ParticleCount; i++) {
				double dx = -px[i], dy = -py[i];
				double d2 = dx * dx + dy * dy + Softening;
				double pull = 1.0 / (d2 * Math.Sqrt(d2));
				double ax = dx * pull + vy[i] * Swirl - vx[i] * Drag;
				double ay = dy * pull - vx[i] * Swirl - vy[i] * Drag;
				vx[i] += ax * TimeStep;
				vy[i] += ay * TimeStep;
				px[i] += vx[i] * TimeStep;
				py[i] += vy[i] * TimeStep;
			}
		}
	}
}
