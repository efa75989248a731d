/*
 * Drives mouse-based painting and sculpting of mesh vertices. ILGPU kernels run one thread per
 * vertex over flat buffers, and CPU counterparts work on a PainterlyExpansionMesh through Rhino
 * geometry. A per-vertex activeRange value clamped to 0..1 is the shared state: paint strokes
 * raise or lower it, CooldownKernel decays it, and it gates and scales the momentum and smoothing
 * moves. MousePaintKernel turns mouse samples and their key codes into per-vertex sculpt vectors,
 * paint directions and rebuild flags, and CombineVectors sums sculpt, carried and paint vectors
 * into one move added to each listed vertex. processIndices builds, per sample, the sorted list of
 * flagged vertex indices, and the ActiveSmooth overloads compute neighbour-average smoothing moves
 * that treat naked-edge vertices separately.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Drawing;
using Rhino.Geometry;
using ILGPU;
using ILGPU.Runtime;
using PlanktonGh;

using PainterlyExpansion.PainterlyGPU;
using PainterlyExpansion.PainterlyTypes;

namespace Aurora.PainterlyGPU
{
    class PainterlyMouseUtils
    {

        /// <summary>
        /// Decays a vertex's activity by rate per launch and stops at zero, so a painted region
        /// fades over successive launches; values already at zero are left untouched. Example: 0.3
        /// with rate 0.2 becomes 0.1, then 0.0 rather than -0.1.
        /// </summary>
        public static void CooldownKernel(Index1D index, ArrayView<float> activeRange, float rate)
        {
            if (index > activeRange.Length)
                return;

            if (activeRange[index]>0.0f)
            {
                activeRange[index] -= rate;
                if (activeRange[index] < 0.0f)
                    activeRange[index] = 0.0f;
            }            
        }

        /// <summary>
        /// Runs one thread per entry of moveList, which holds vertex indices, so only listed
        /// vertices move. userParams is read as switches: slot 6 equal to 1 carries the vertex's
        /// previous move, slot 7 equal to 1 adds its sculpt vector, slot 9 above 0 adds paint
        /// momentum, and slot 8 scales that momentum.
        /// </summary>
        public static void CombineVectors(Index1D i, ArrayView<int> moveList, ArrayView<float> userParams, ArrayView<Vector3> verts, ArrayView<Vector3> vecs, ArrayView<Vector3> paintVecs, ArrayView<Vector3> sculptVecs, ArrayView<float> activeRange, ArrayView<float> borderRange)
        {
            int ind = moveList[i];

            if (ind >= vecs.Length)
                return;

            // Starts from zero, so a vertex with every switch off gets a zero move and its stored
            // vecs entry is cleared.
            Vector3 cvec = new Vector3(0, 0, 0);

            bool toggleSmooth = false;
            if (userParams[6] == 1.0f)
                toggleSmooth = true;

            bool toggleSculpt = false;
            if (userParams[7] == 1.0f)
                toggleSculpt = true;

            bool toggleActive = false;
            if (userParams[9] > 0.0f)
                toggleActive = true;

            float intensity = userParams[8];

            if (toggleSmooth)
            {
                if (activeRange[ind] > 0.0f)
                {
                    // Only active vertices keep the move stored in vecs by the previous call, so
                    // an earlier displacement carries into this one while activity lasts.
                    cvec += vecs[ind];
                }
                
            }

            if (toggleSculpt)
            {
                cvec += sculptVecs[ind];              
            }

            
            if(toggleActive)
            {
                if (activeRange[ind] > 0.0f)
                {
                    // Momentum is scaled by both intensity and current activity, so it weakens as
                    // activity cools. Example: a paint vector of length 0.05 with intensity 1 and
                    // activity 0.5 gives a move of length 0.0025.
                    Vector3 paintMove = paintVecs[ind] * 0.1f * intensity * activeRange[ind];
                    if (paintMove.Length > 0.0f)
                        cvec += paintMove;                   
                }
                
            }

            // The combined move is stored so the carry term of the next call can reuse it, and the
            // vertex is moved by the same amount.
            vecs[ind] = cvec;
            
            verts[ind]+=cvec;
        }

        /// <summary>
        /// Runs one thread per vertex against up to 25 mouse samples. userParams slot 0 is the
        /// brush range, slot 1 the border falloff distance, slot 2 equal to 1 enables border
        /// attenuation, slot 3 the sculpt force, slot 5 above 0 enables paint momentum, and slot 8
        /// the sample count. keys[i] selects the tool of sample i: 0 and 1 raise and lower
        /// activity, 2 smooths toward neighbours, 3 and 4 push along the camera vector, and 5 pulls
        /// back toward originalVerts.
        /// </summary>
        public static void MousePaintKernel(Index1D index, ArrayView<Vector3> verts, ArrayView<Vector3> sVecs, ArrayView<Vector3> paintVecs, ArrayView<Vector3> mouseSamples, ArrayView<Vector3> camVecs, ArrayView<int> keys, ArrayView<float> userParams, ArrayView2D<float, Stride2D.DenseX> distSamples, ArrayView2D<int, Stride2D.DenseX> topology, ArrayView<int> topoCount, ArrayView<float> activeRange, ArrayView<float> borderRange, ArrayView<int> rebuildFlags, ArrayView<Vector3> originalVerts)
        {
            int ind = ((int)index);

            if (index >= paintVecs.Length)
                return;

            Vector3 currVert = verts[ind];
            int count = (int)userParams[8];
            float range = userParams[0];
            float borderRange1 = userParams[1];

            // The sculpt vector is rebuilt from zero on every launch, so it reflects only the
            // current samples.
            sVecs[ind] = new Vector3(0, 0, 0);

            bool toggleBorder= false;

            if (userParams[2] == 1.0f)
                toggleBorder = true;

            float sculptForce = userParams[3];

            bool paintMomentum = false;
            if (userParams[5] > 0.0f)
                paintMomentum = true;

            // A vertex that is still active stays flagged for rebuild. An inactive one also loses
            // its accumulated paint direction, so momentum restarts from zero once activity has
            // reached zero.
            if (activeRange[ind] > 0.0f)
            {
                rebuildFlags[ind] = 1;
            }
            else
            {
                paintVecs[ind] = new Vector3(0, 0, 0);
                rebuildFlags[ind] = 0;
            }

            for (int i = 0; i < count; i++)
            {
                // Samples past index 24 are skipped entirely, so distSamples is written only for
                // the first 25 columns.
                if (i < 25)
                {
                    float dist = Vector3.Distance(currVert, mouseSamples[i]);
                    if (dist < range)
                    {
                        // distSamples records the distance for samples in range and -1 otherwise,
                        // giving each vertex a row of per-sample hits.
                        distSamples[ind, i] = dist;

                        if (keys[i] == 0 || keys[i] == 1)
                        {
                            // The falloff is cubic, divided by 5. At half the range it is 0.5
                            // cubed, 0.125, then 0.025 per sample, and 0.2 at the centre. Key 1
                            // makes it negative, so the same stroke erases activity.
                            float rng = dist / range;
                            float weight = 1 - rng;
                            weight = weight * weight * weight;
                            weight /= 5.0f;


                            if (keys[i] == 1)
                                weight *= -1;

                            activeRange[ind] += weight;
                            rebuildFlags[ind] = 1;
                            // Activity is clamped to 0..1, and dropping to 0 also clears the
                            // rebuild flag set just above.
                            if (activeRange[ind] < 0)
                            {
                                activeRange[ind] = 0;
                                rebuildFlags[ind] = 0;
                            }
                            if (activeRange[ind] > 1)
                                activeRange[ind] = 1;

                            // With a paint force set (Mouse Momentum), key 0 samples push paint along
                            // the stroke direction taken from consecutive samples. Normalizing a
                            // zero-length step gives NaN, which the checks below filter out.
                            if (paintMomentum == true)
                            {
                                if((keys[i] == 0) && (keys[i] != 1))
                                {
                                    // The stroke direction needs a previous sample, so the first
                                    // sample adds no momentum. The unit step is weighted by 0.05
                                    // times the linear falloff, so a vertex at the brush centre
                                    // gains 0.05 per sample.
                                    if (i - 1 >= 0)
                                    {
                                        Vector3 move = mouseSamples[i] - mouseSamples[i - 1];
                                        move = Vector3.Normalize(move);
                                        if (move.Length > 0)
                                        {
                                            if (!float.IsNaN(move.Length))
                                            {
                                                paintVecs[ind] += move * 0.05f * (1 - dist / range);
                                            }
                                        }
                                    }
                                }
                                
                                // With a single key, the direction comes from the first two
                                // samples, reversed relative to the loop above, and only when
                                // userParams slot 7 equals 1.
                                if(keys.Length == 1)
                                {
                                    if(userParams[7]==1.0f)
                                    {
                                        Vector3 move = mouseSamples[0] - mouseSamples[1];
                                        move = Vector3.Normalize(move);
                                        if (move.Length > 0)
                                        {
                                            if (!float.IsNaN(move.Length))
                                            {
                                                paintVecs[ind] += move * 0.05f * (1 - dist / range);
                                            }
                                        }    
                                    }                                    
                                }
                            }
                        }

                        if (keys[i] == 5)
                        {
                            // Key 5 uses a smoothstep falloff. At half the range w is 0.5 and the
                            // weight is 0.25 times 2, which is 0.5. The vertex is pulled 5 percent
                            // of the way back to its original position times that weight, and
                            // pulls from several samples add up.
                            float rng = dist / range;
                            float weight = 1 - rng;
                            weight = weight * weight * (3 - 2 * weight);

                            Vector3 fVec = originalVerts[ind] - verts[ind];
                            fVec *= 0.05f * weight;

                            if (fVec.Length > 0)
                            {
                                sVecs[ind] += fVec;
                            }
                            rebuildFlags[ind] = 1;
                        }

                        if (keys[i] == 2)
                        {                           
                            Vector3 moveVec = new Vector3(0, 0, 0);

                            // The neighbour loop stops early at a -1 entry, but the sum is still
                            // divided by topoCount, the count stored for the vertex.
                            int topoCount2 = topoCount[ind];

                            for (int j = 0; j < topoCount2; j++)
                            {
                                int topoInd = topology[ind, j];
                                if (topoInd == -1)
                                    break;
                                moveVec += verts[topoInd];
                            }

                            moveVec /= topoCount2;

                            Vector3 sVec = moveVec - verts[ind];
                            // A larger sculpt force gives a smaller divisor, never below 1.
                            // Example: force 2 gives d 2.5, and at half the range mw is 0.5 / 2.5
                            // = 0.2, so the vertex moves 0.1 of the way to its neighbour average.
                            // A force of 5 or more gives d 1.
                            float d = 5 / sculptForce;
                            if (d < 1)
                                d = 1;

                            float mw = (1 - (dist / range)) / d;

                            sVec = sVec / 2 * mw;

                            if (toggleBorder)
                            {
                                // Border attenuation scales the move by borderRange /
                                // borderRange1, capped at 1. With a border distance of 0.5 and a
                                // falloff of 2 the move is quartered, and vertices farther than
                                // the falloff move fully.
                                float borderD = borderRange[ind];
                                if (borderD > borderRange1)
                                    borderD = 1.0f;
                                else
                                    borderD = borderD / borderRange1;

                                sVec *= borderD;
                                

                            }

                            // This assigns rather than adds, so a key 2 sample replaces whatever
                            // earlier samples added to sVecs for this vertex.
                            sVecs[ind] = sVec;
                            rebuildFlags[ind] = 1;
                        }

                        if (keys[i] == 3 || keys[i] == 4)
                        {
                            // The falloff is cubic over 8: 0.125 at the centre and 0.015625 at
                            // half the range. Key 3 pushes against the sample's camera vector
                            // camVecs[i] and key 4 along it, and sculpt force scales the result.
                            float rng = dist / range;
                            float weight = 1 - rng;
                            weight = weight * weight * weight / 8.0f;
                            if (keys[i] == 3)
                                weight *= -1;


                            Vector3 cVec = weight * camVecs[i];

                            cVec *= sculptForce;

                            if (toggleBorder)
                            {
                                float borderDist = borderRange[ind];
                                if (borderDist > borderRange1)
                                    borderDist = 1.0f;
                                else
                                    borderDist = borderDist / borderRange1;

                                cVec *= borderDist;                              
                            }

                            sVecs[ind] += cVec;
                            rebuildFlags[ind] = 1;
                        }
                    }
                    else
                    {
                        distSamples[ind,i] = -1;
                    }
                }
            }
        }


        /// <summary>
        /// Splits the vertex range into 32 slices per sample, scans them in parallel, and joins the
        /// per-thread buckets in slice order so the output stays sorted. Each slice skips the
        /// vertices whose flag is false. The incoming mouseIndices argument is replaced.
        /// </summary>
        public static List<int>[] processIndices(int vertCount, List<int>[] mouseIndices, bool[,] flags, List<Point3d> samples)
        {
            mouseIndices = new List<int>[samples.Count];

            for (int s = 0; s < samples.Count; s++)
            {
                mouseIndices[s] = new List<int>();
                int numThreads = 32;

                List<int>[] localVertexBuckets = new List<int>[numThreads];

                for (int t = 0; t < numThreads; t++)
                {
                    localVertexBuckets[t] = new List<int>();
                }

                int searchCount = vertCount;
                Parallel.For(0, numThreads, t =>
                {
                    // Integer division spreads the remainder across slices. With 100 vertices,
                    // slice 0 covers 0..2, slice 1 covers 3..5 and slice 31 covers 96..99.
                    // Consecutive slices share their boundaries, so every index is visited once.
                    int startIndex = (t * searchCount) / numThreads;
                    int endIndex = ((t + 1) * searchCount) / numThreads;
                    // Each thread writes only to its own bucket, so the lists need no locking.
                    List<int> localBucket = localVertexBuckets[t];

                    for (int i = startIndex; i < endIndex; i++)
                    {
                        // flags is indexed as [vertex, sample].
                        if (flags[i, s] == false)
                        {
                            continue;
                        }
                        localBucket.Add(i);
                    }
                });

                for (int t = 0; t < numThreads; t++)
                {
                    mouseIndices[s].AddRange(localVertexBuckets[t]);
                }

            }
            return mouseIndices;
        }

        /// <summary>
        /// Applies the sculpt keys on the CPU in one pass over all vertices. Keys 0 and 1 are
        /// ignored here, and a vertex needs flags[i] set and a stored distance within mouseRange.
        /// Moves are gathered into vecs first and applied in a second pass, so every neighbour
        /// average uses positions from before this call moved anything.
        /// </summary>
        public static void mousePainter(PainterlyBehaviors.PainterlyExpansionMesh painterlymesh, List<Point3d> samples, float[,] distSamples, bool[] flags, List<int> keys, List<Vector3d> camVecs, double mouseRange)
        {
            Vector3d[] vecs = new Vector3d[painterlymesh.Mesh.Vertices.Count];

            bool updateVecs = false;
            bool[] mflags = new bool[painterlymesh.Mesh.Vertices.Count];
            Parallel.For(0, painterlymesh.Mesh.Vertices.Count, i =>
            {
                for (int j = 0; j < samples.Count; j++)
                {
                    Point3d s = samples[j];
                    if (flags[i])
                    {
                        double d = distSamples[i, j];
                        if (d <= mouseRange && keys[j] != 0 && keys[j] != 1)
                        {
                            if (keys[j] == 2)
                            {
                                Point3d cp = new Point3d();

                                // Key 2 assigns vecs[i], so it replaces any push from an earlier
                                // key 3 or 4 sample for this vertex, while pushes from later
                                // samples add onto it. It uses the same 5 / force divisor as the
                                // kernel, floored at 1.
                                int topologyCount = painterlymesh.gpuTopology.Count[i];
                                for (int t = 0; t < topologyCount; t++)
                                {
                                    int topologyInd = painterlymesh.gpuTopology.ConnectedVertices[i, t];
                                    cp += painterlymesh.Mesh.Vertices[topologyInd].ToPoint3d();
                                }

                                cp /= (double)topologyCount;

                                Vector3d move = cp - painterlymesh.Mesh.Vertices[i].ToPoint3d();

                                double d2 = 5 / PainterlyBehaviors.sculptingForce;

                                if (d2 < 1)
                                    d2 = 1;

                                double mw = (1 - (d / mouseRange)) / d2;

                                vecs[i] = move / 2 * mw;
                                updateVecs = true;
                                mflags[i] = true;

                                PainterlyBehaviors.updateCol = true;

                            }

                            if (keys[j] == 3 || keys[j] == 4)
                            {
                                // The push falloff is linear over 12, so at half the range it is
                                // 0.5 / 12, about 0.042. Here key 4 is the negated one, the
                                // opposite of MousePaintKernel.
                                double mw = (1 - (d / mouseRange)) / 12;
                                if (keys[j] == 4)
                                    mw *= -1;


                                Vector3d pushVec = mw * camVecs[j];

                                pushVec *= PainterlyBehaviors.sculptingForce;

                                vecs[i] += pushVec;

                                updateVecs = true;
                                mflags[i] = true;

                                PainterlyBehaviors.updateCol = true;
                            }
                        }
                    }
                }
            });

            if (updateVecs)
            {
                Parallel.For(0, painterlymesh.Mesh.Vertices.Count, i =>
                {
                    if (mflags[i])
                    {
                        if (PainterlyBehaviors.activeEdge)
                        {
                            // Edge distance is capped at borderRange and divided by it, so
                            // vertices at least borderRange from the edge move fully. With
                            // borderRange 2 and an edge distance of 1, the move is halved.
                            double borderDist = painterlymesh.edgeRange[i];
                            if (borderDist > PainterlyBehaviors.borderRange)
                                borderDist = PainterlyBehaviors.borderRange;

                            borderDist /= PainterlyBehaviors.borderRange;

                            vecs[i] *= borderDist;

                            painterlymesh.Mesh.Vertices.MoveVertex(i, vecs[i]);
                        }
                        else
                            painterlymesh.Mesh.Vertices.MoveVertex(i, vecs[i]);
                    }
                });
            }
        }

        /// <summary>
        /// Paints activity for one vertex i against all samples within mRad of it. It writes the
        /// result into the green channel of its colour and sets updateCol.
        /// </summary>
        public static void mousePainter(int i, PainterlyBehaviors.PainterlyExpansionMesh painterlymesh, List<Point3d> samples)
        {
            for (int j = 0; j < samples.Count; j++)
            {
                Point3d s = samples[j];

                if (PainterlyBehaviors.edgeMode)
                {
                    Point3d p = samples[j];

                    if (p.DistanceTo(new Point3d(painterlymesh.Mesh.Vertices[i].ToPoint3d())) < PainterlyBehaviors.mRad)
                    {
                        // In edge mode, the naked edges of PainterlyBehaviors.mesh are converted
                        // to curves and joined again for each sample that hits. The vertex then
                        // takes its distance to the nearest joined curve.
                        var edges = PainterlyBehaviors.mesh.GetNakedEdges();
                        List<Curve> nakedCrvs = new List<Curve>();

                        for (int k = 0; k < edges.Length; k++)
                        {
                            nakedCrvs.Add(edges[k].ToNurbsCurve());

                        }

                        Curve[] joinedEdges = Curve.JoinCurves(nakedCrvs);
                        double closestDist = double.MaxValue;
                        for (int k = 0; k < joinedEdges.Length; k++)
                        {
                            Curve c = joinedEdges[k];
                            double cParam = -1;
                            c.ClosestPoint(painterlymesh.Mesh.Vertices[i].ToPoint3d(), out cParam);

                            p = c.PointAt(cParam);

                            double dist = p.DistanceTo(painterlymesh.Mesh.Vertices[i].ToPoint3d());

                            if (dist < closestDist)
                                closestDist = dist;
                        }

                        // Distance is capped at eFalloff, so the gain is 1 - dist / eFalloff. A
                        // vertex on the edge gains 1 and one at eFalloff or farther gains 0.
                        // Example: eFalloff 4 and distance 1 gives 0.75.
                        if (closestDist > PainterlyBehaviors.eFalloff)
                            closestDist = PainterlyBehaviors.eFalloff;
                        double dist2 = closestDist / PainterlyBehaviors.eFalloff;


                        dist2 = 1 - dist2;
                        painterlymesh.activeRange[i] += (float)dist2;
                        if (painterlymesh.activeRange[i] < 0)
                            painterlymesh.activeRange[i] = 0;
                        if (painterlymesh.activeRange[i] > 1)
                            painterlymesh.activeRange[i] = 1;

                        // Green is scaled from the current green, so repeated passes keep
                        // darkening it while activity stays high. Red and blue are kept.
                        int g = Convert.ToInt32(Math.Round((1 - painterlymesh.activeRange[i]) * painterlymesh.cols[i].G));
                        int r = painterlymesh.cols[i].R;
                        int b = painterlymesh.cols[i].B;

                        painterlymesh.cols[i] = Color.FromArgb(r, g, b);
                        PainterlyBehaviors.updateCol = true;
                    }
                }
                else
                {
                    Point3d p = samples[j];

                    if (p.DistanceTo(new Point3d(painterlymesh.Mesh.Vertices[i].ToPoint3d())) < PainterlyBehaviors.mRad)
                    {

                        // The falloff is linear over 8: a sample at half of mRad adds 0.0625
                        // activity, and one at the vertex adds 0.125.
                        double d = (1 - (p.DistanceTo(new Point3d(painterlymesh.Mesh.Vertices[i].ToPoint3d())) / PainterlyBehaviors.mRad)) / 8;

                        painterlymesh.activeRange[i] += (float)d;
                        if (painterlymesh.activeRange[i] < 0)
                            painterlymesh.activeRange[i] = 0;
                        if (painterlymesh.activeRange[i] > 1)
                            painterlymesh.activeRange[i] = 1;

                        // Green is set from 255 rather than from the current value, so activity
                        // 0..1 maps directly to green 255..0.
                        int g = Convert.ToInt32(Math.Round((1 - painterlymesh.activeRange[i]) * 255));
                        int r = painterlymesh.cols[i].R;
                        int b = painterlymesh.cols[i].B;

                        painterlymesh.cols[i] = Color.FromArgb(r, g, b);
                        PainterlyBehaviors.updateCol = true;
                    }
                }
            }
        }

		/// <summary>
		/// Moves vertex index by a smoothing step scaled by its activity. A vertex without naked
		/// edges moves a quarter of the way toward its neighbour centroid times activity, and also
		/// times the border factor when activeEdge is set. A naked-edge vertex instead averages its
		/// neighbours' totalWeightedMoves / totalWeights, each multiplied by this vertex's
		/// activity, and moves a tenth of that.
		/// </summary>
		public static void ActiveSmooth(int index, double borderDist, PainterlyBehaviors.PainterlyExpansionMesh pMesh)
        {
            if (pMesh.Mesh.Vertices.NakedEdgeCount(index) < 1)
            {
                Point3d cp = new Point3d();
                int con = 0;

                for (int t = 0; t < pMesh.gpuTopology.Count[index]; t++)
                {
                    int topologyInd = pMesh.gpuTopology.ConnectedVertices[index, t];
                    cp += pMesh.Mesh.Vertices[topologyInd].ToPoint3d();
                    con++;
                }

                cp /= (double)con;

                Vector3d move = new Vector3d(0, 0, 0);

                if (PainterlyBehaviors.activeEdge)
                {
                    double borderDist2 = pMesh.edgeRange[index];
                    if (borderDist2 > borderDist)
                        borderDist2 = borderDist;

                    // The border factor is the edge distance capped at borderDist and divided by
                    // it. With borderDist 2 and an edge distance of 0.5, the move is quartered.
                    borderDist2 /= borderDist;

                    move = (cp - pMesh.Mesh.Vertices[index].ToPoint3d()) * pMesh.activeRange[index] * borderDist2;
                }
                else
                    move = (cp - pMesh.Mesh.Vertices[index].ToPoint3d()) * pMesh.activeRange[index];

                // Example: activity 1, no edge factor and a centroid 0.4 away give a 0.1 move.
                pMesh.Mesh.Vertices.MoveVertex(index, move / 4);

            }
            else
            {
                Point3d cp = new Point3d();
                Vector3d weightedMoveAv = new Vector3d(0, 0, 0);
                int con = 0;

                for (int t = 0; t < pMesh.gpuTopology.Count[index]; t++)
                {
                    int topologyInd = pMesh.gpuTopology.ConnectedVertices[index, t];
                    cp += pMesh.Mesh.Vertices[topologyInd].ToPoint3d();
                    weightedMoveAv += (pMesh.totalWeightedMoves[topologyInd] / pMesh.totalWeights[topologyInd]) * pMesh.activeRange[index];
                    con++;
                }

                cp /= (double)con;
                weightedMoveAv /= (double)con;

                cp += weightedMoveAv;

                Vector3d move = new Vector3d(0, 0, 0);

                if (PainterlyBehaviors.activeEdge)
                {
                    double borderDist2 = pMesh.edgeRange[index];
                    if (borderDist2 > borderDist)
                        borderDist2 = borderDist;

                    borderDist2 /= borderDist;

                    // With activeEdge, activity enters only once, through the neighbour average.
                    // Without it, activity is applied a second time.
                    move = weightedMoveAv * borderDist2;
                }
                else
                    move = (weightedMoveAv * pMesh.activeRange[index]);

                // Invalid results, such as one from a zero totalWeights entry, are not applied.
                if (move.IsValid)
                {
                    pMesh.Mesh.Vertices.MoveVertex(index, move/10);
                }
            }
        }

        /// <summary>
        /// Computes the same smoothing as the void overload but returns the move instead of
        /// applying it. For interior vertices, the incoming move is added to the centroid offset,
        /// scaled by activity and the border factor, and divided by 3. For naked-edge vertices, the
        /// result is the weighted neighbour average, times the border factor with activeEdge or
        /// times activity over 3 without it, and an invalid result becomes zero.
        /// </summary>
        public static Vector3d ActiveSmooth(int index, Vector3d move, double borderDist, PainterlyBehaviors.PainterlyExpansionMesh pMesh, bool toggle)
        {
            Vector3d moveVec = new Vector3d(0, 0, 0);

            if (pMesh.Mesh.Vertices.NakedEdgeCount(index) < 1)
            {
                Point3d cp = new Point3d();
                int con = 0;

                for (int t = 0; t < pMesh.gpuTopology.Count[index]; t++)
                {
                    int topologyInd = pMesh.gpuTopology.ConnectedVertices[index, t];
                    cp += pMesh.Mesh.Vertices[topologyInd].ToPoint3d();
                    con++;
                }

                cp /= (double)con;

                if (PainterlyBehaviors.activeEdge)
                {
                    double borderDist2 = pMesh.edgeRange[index];
                    if (borderDist2 > borderDist)
                        borderDist2 = borderDist;

                    borderDist2 /= borderDist;

                    // Example: a centroid offset and incoming move summing to 0.6, with activity
                    // 0.5 and no edge factor, give 0.1.
                    moveVec = ((cp - pMesh.Mesh.Vertices[index].ToPoint3d()) + move) * (double)pMesh.activeRange[index]*borderDist2/3;
                }
                else
                    moveVec = ((cp - pMesh.Mesh.Vertices[index].ToPoint3d()) + move) * (double)pMesh.activeRange[index]/3;
            }

            else
            {
                Point3d cp = new Point3d();

                Vector3d weightedMoveAv = new Vector3d(0, 0, 0);
                int con = 0;

                for (int t = 0; t < pMesh.gpuTopology.Count[index]; t++)
                {
                    int topologyInd = pMesh.gpuTopology.ConnectedVertices[index, t];
                    cp += pMesh.Mesh.Vertices[topologyInd].ToPoint3d();
                    weightedMoveAv += (pMesh.totalWeightedMoves[topologyInd] / pMesh.totalWeights[topologyInd]) * pMesh.activeRange[index];
                    con++;
                }

                cp /= (double)con;
                weightedMoveAv /= (double)con;

                cp += weightedMoveAv;




                if (PainterlyBehaviors.activeEdge)
                {
                    double borderDist2 = pMesh.edgeRange[index];
                    if (borderDist2 > borderDist)
                        borderDist2 = borderDist;

                    borderDist2 /= borderDist;

                    moveVec = weightedMoveAv * borderDist2;
                }
                else
                    moveVec = (weightedMoveAv * (double)pMesh.activeRange[index])/3;

                if (!moveVec.IsValid)
                    moveVec = new Vector3d(0, 0, 0);
            }

            return moveVec;
        }
    }
}
